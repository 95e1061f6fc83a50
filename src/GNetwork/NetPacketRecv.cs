using System;
using System.Runtime.ExceptionServices;

namespace GNetwork
{
    /// <summary>
    /// One item of the receive queue, run on the thread that drains it: a received frame, or the
    /// outcome of a Connect for its callback.
    /// </summary>
    public class NetPacketRecv
    {
        readonly MessageCallbackMappings _mappings;
        readonly int _msgNo;
        readonly byte[] _body;
        readonly Delegate _connectedCB;
        readonly bool _connected;

        internal NetPacketRecv(MessageCallbackMappings mappings, int msgNo, byte[] body)
        {
            _mappings = mappings;
            _msgNo = msgNo;
            _body = body;
        }

        internal NetPacketRecv(Delegate connectedCB, bool connected)
        {
            _connectedCB = connectedCB;
            _connected = connected;
        }

        public void exce()
        {
            if (_connectedCB != null)
            {
                try
                {
                    _connectedCB.DynamicInvoke(_connected);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
            if (!_mappings.Dispatch(_msgNo, _body))
                Debuger.Log("GNetwork: no handler for message " + _msgNo + ", dropped", LogColor.Warning);
        }
    }
}
