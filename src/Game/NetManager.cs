/*
 * Singleton wrapper around one NetTCPClient created in the constructor. Connect opens the socket,
 * and Update must then be polled repeatedly to drain the client's receive pool and execute each
 * packet. Send and the handler registration methods forward to the same client.
 */
using System.Net.Sockets;
using GNetwork;
using Google.ProtocolBuffers;

namespace Game
{
    public class NetManager : TsiU.TSingleton<NetManager>
    {
        public delegate void ConnectedCB(bool isCompleted);
        private NetTCPClient _netClient;
        public NetManager()
        {
            _netClient = new NetTCPClient();
        }
        public bool Connect(string ip, int port, ConnectedCB connectedCB)
        {
            return _netClient.Connect(ip, port, connectedCB);
        }
        public void Update()
        {
            NetPacketRecv packet;
            // Drains every packet queued so far in one call; the loop ends when the pool returns
            // null, and later arrivals wait for the next Update.
            while ((packet = _netClient.NetPool.GetRecvPacket()) != null)
            {
                packet.exce();
            }
        }
        public void Send(int msgNo, object obj)
        {
            // Messages sent while disconnected are dropped with no log or return value.
            if (IsConnected)
            {
                _netClient.NetPool.AddSendPacket(msgNo, obj);
            }
        }
        public void Send(byte[] buffer)
        {
            // No connection check is made here, unlike Send(msgNo, obj).
            _netClient.Send(buffer);
        }
        public void Disconnect()
        {
            _netClient.Close();
        }
        public void Destory()
        {
            Debuger.Log("关闭网络线程");
            _netClient.Free();
        }
        public bool IsConnected
        {
            get { return _netClient.IsConnected; }
        }
        public void RegHandler<T>(int msgNo, GNetwork.MessageCallbackMappings.MessageHandler<T> handle)
        {
            _netClient.RegHandler<T>(msgNo, handle);
        }
        public void UnRegHandler<T>(int msgNo, GNetwork.MessageCallbackMappings.MessageHandler<T> handle)
        {
            _netClient.UnRegHandler<T>(msgNo, handle);
        }
        public void UnRegHandler(int msgNo)
        {
            _netClient.UnRegHandler(msgNo);
        }
    }
}
