using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace GNetwork
{
    /// <summary>
    /// One TCP link to a server, reusable across Close/Connect. Each connection has a thread that
    /// connects and then reads frames into the NetPool, and a writer thread for the sends.
    /// Handlers and the Connect callback run on the thread that drains NetPool.GetRecvPacket.
    /// </summary>
    public class NetTCPClient
    {
        class Link
        {
            public Socket socket;
            public readonly BlockingCollection<byte[]> outbox = new BlockingCollection<byte[]>();
            public Thread reader, writer;
            public volatile bool connected;
            public volatile bool closed;
        }

        readonly object _lock = new object();
        readonly MessageCallbackMappings _mappings = new MessageCallbackMappings();
        readonly NetPool _netPool;
        Link _link;

        public NetTCPClient()
        {
            _netPool = new NetPool(this);
        }

        public NetPool NetPool
        {
            get { return _netPool; }
        }

        /// <summary>True from a successful connect until Close, a socket error or a remote close.</summary>
        public bool IsConnected
        {
            get
            {
                Link link = _link;
                return link != null && link.connected;
            }
        }

        /// <summary>
        /// Closes any current connection and connects in the background. connectedCB (a delegate
        /// taking one bool) is then queued with true or false; a connect cancelled by Close, Free
        /// or another Connect reports nothing.
        /// </summary>
        public bool Connect(string ip, int port, Delegate connectedCB)
        {
            Close();
            var link = new Link();
            link.socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            link.socket.NoDelay = true;
            link.reader = new Thread(() => Run(link, ip, port, connectedCB));
            link.reader.IsBackground = true;
            link.reader.Name = "GNetwork reader " + ip + ":" + port;
            lock (_lock)
                _link = link;
            link.reader.Start();
            return true;
        }

        /// <summary>Queues raw bytes for the writer thread; dropped when there is no connection.</summary>
        public void Send(byte[] buffer)
        {
            Link link = _link;
            if (link == null || buffer == null)
                return;
            try
            {
                link.outbox.Add(buffer);
            }
            catch (InvalidOperationException)
            {
                // Closed meanwhile.
            }
        }

        public void Close()
        {
            Link link;
            lock (_lock)
            {
                link = _link;
                _link = null;
            }
            if (link != null)
                Drop(link);
        }

        /// <summary>Closes the connection and waits briefly for its threads to end.</summary>
        public void Free()
        {
            Link link = _link;
            Close();
            if (link == null)
                return;
            foreach (Thread t in new[] { link.reader, link.writer })
            {
                if (t != null && t != Thread.CurrentThread)
                    t.Join(1000);
            }
        }

        public void RegHandler<T>(int msgNo, MessageCallbackMappings.MessageHandler<T> handler)
        {
            _mappings.Add<T>(msgNo, handler);
        }

        public void UnRegHandler<T>(int msgNo, MessageCallbackMappings.MessageHandler<T> handler)
        {
            _mappings.Remove<T>(msgNo, handler);
        }

        public void UnRegHandler(int msgNo)
        {
            _mappings.Remove(msgNo);
        }

        /// <summary>Ends a connection once; returns false when it had already ended.</summary>
        bool Drop(Link link)
        {
            lock (_lock)
            {
                if (link.closed)
                    return false;
                link.closed = true;
                link.connected = false;
            }
            link.outbox.CompleteAdding();
            try
            {
                // Wakes the reader with a plain end of stream and lets the peer see a normal close.
                if (link.socket.Connected)
                    link.socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            link.socket.Close();
            return true;
        }

        void Run(Link link, string ip, int port, Delegate connectedCB)
        {
            try
            {
                link.socket.Connect(ip, port);
            }
            catch (Exception e)
            {
                if (Drop(link))
                {
                    Debuger.Log("GNetwork: connect to " + ip + ":" + port + " failed: " + e.Message, LogColor.Warning);
                    if (connectedCB != null)
                        _netPool.AddRecvPacket(new NetPacketRecv(connectedCB, false));
                }
                return;
            }
            lock (_lock)
            {
                if (link.closed)
                    return;
                link.connected = true;
                // Queued before any frame of this connection.
                if (connectedCB != null)
                    _netPool.AddRecvPacket(new NetPacketRecv(connectedCB, true));
                link.writer = new Thread(() => Write(link));
                link.writer.IsBackground = true;
                link.writer.Name = "GNetwork writer " + ip + ":" + port;
                link.writer.Start();
            }
            Read(link);
        }

        void Read(Link link)
        {
            try
            {
                var stream = new BufferedStream(new NetworkStream(link.socket, false), 8192);
                var header = new byte[NetPool.HeaderSize];
                while (ReadFull(stream, header))
                {
                    int len = header[0] | (header[1] << 8) | (header[2] << 16);
                    int msgNo = header[4] | (header[5] << 8);
                    var body = new byte[len];
                    if (!ReadFull(stream, body) || link.closed)
                        break;
                    _netPool.AddRecvPacket(new NetPacketRecv(_mappings, msgNo, body));
                }
            }
            catch (Exception e)
            {
                if (!link.closed)
                    Debuger.Log("GNetwork: read failed: " + e.Message, LogColor.Warning);
            }
            Drop(link);
        }

        /// <summary>Fills buffer; false when the stream ends first (a frame cut short is dropped).</summary>
        static bool ReadFull(Stream stream, byte[] buffer)
        {
            int got = 0;
            while (got < buffer.Length)
            {
                int n = stream.Read(buffer, got, buffer.Length - got);
                if (n <= 0)
                    return false;
                got += n;
            }
            return true;
        }

        void Write(Link link)
        {
            try
            {
                foreach (byte[] buffer in link.outbox.GetConsumingEnumerable())
                {
                    int sent = 0;
                    while (sent < buffer.Length)
                        sent += link.socket.Send(buffer, sent, buffer.Length - sent, SocketFlags.None);
                }
            }
            catch (Exception e)
            {
                if (!link.closed)
                    Debuger.Log("GNetwork: send failed: " + e.Message, LogColor.Warning);
            }
            Drop(link);
        }
    }
}
