using System;
using System.Collections.Generic;
using System.IO;

namespace GNetwork
{
    /// <summary>
    /// The handlers registered on one client: message number -> handlers, each with the type its
    /// body is read as. Several handlers may share a number; one handler is kept once per number.
    /// </summary>
    public class MessageCallbackMappings
    {
        public delegate void MessageHandler<T>(T msg);

        class Entry
        {
            public Type type;
            public Delegate handler;
            public Action<object> call;
        }

        readonly Dictionary<int, List<Entry>> _map = new Dictionary<int, List<Entry>>();

        internal void Add<T>(int msgNo, MessageHandler<T> handler)
        {
            lock (_map)
            {
                List<Entry> list;
                if (!_map.TryGetValue(msgNo, out list))
                    _map[msgNo] = list = new List<Entry>();
                if (list.Exists(e => e.handler.Equals(handler)))
                    return;
                list.Add(new Entry { type = typeof(T), handler = handler, call = o => handler((T)o) });
            }
        }

        internal void Remove<T>(int msgNo, MessageHandler<T> handler)
        {
            lock (_map)
            {
                List<Entry> list;
                if (_map.TryGetValue(msgNo, out list))
                    list.RemoveAll(e => e.handler.Equals(handler));
            }
        }

        internal void Remove(int msgNo)
        {
            lock (_map)
                _map.Remove(msgNo);
        }

        /// <summary>
        /// Reads the body once per registered type and calls the handlers registered when the
        /// dispatch starts (a handler may register more). A body that does not read as its type is
        /// dropped with a log line. Returns false for a number without handlers.
        /// </summary>
        internal bool Dispatch(int msgNo, byte[] body)
        {
            Entry[] entries;
            lock (_map)
            {
                List<Entry> list;
                if (!_map.TryGetValue(msgNo, out list) || list.Count == 0)
                    return false;
                entries = list.ToArray();
            }
            Type type = null;
            object msg = null;
            foreach (Entry e in entries)
            {
                if (e.type != type)
                {
                    type = e.type;
                    try
                    {
                        msg = ProtoBuf.Serializer.NonGeneric.Deserialize(type, new MemoryStream(body, false));
                    }
                    catch (Exception ex)
                    {
                        Debuger.Log("GNetwork: message " + msgNo + " does not read as " + type.Name + ": " + ex.Message, LogColor.Error);
                        return true;
                    }
                }
                e.call(msg);
            }
            return true;
        }
    }
}
