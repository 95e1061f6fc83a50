using System.Collections.Concurrent;
using System.IO;

namespace GNetwork
{
    /// <summary>
    /// The packets of one client: sends are framed here and written by the client's writer thread;
    /// received packets wait here until the main thread takes them with GetRecvPacket.
    /// Frame: 3-byte little-endian body length, 1 flag byte (0), 2-byte little-endian message
    /// number, then the protobuf body.
    /// </summary>
    public class NetPool
    {
        internal const int HeaderSize = 6;

        readonly NetTCPClient _client;
        readonly ConcurrentQueue<NetPacketRecv> _recv = new ConcurrentQueue<NetPacketRecv>();

        internal NetPool(NetTCPClient client)
        {
            _client = client;
        }

        /// <summary>Sends obj (null = an empty body) as message msgNo.</summary>
        public void AddSendPacket(int msgNo, object obj)
        {
            var ms = new MemoryStream();
            ms.SetLength(HeaderSize);
            ms.Position = HeaderSize;
            if (obj != null)
                ProtoBuf.Serializer.NonGeneric.Serialize(ms, obj);
            int len = (int)ms.Length - HeaderSize;
            byte[] frame = ms.ToArray();
            frame[0] = (byte)len;
            frame[1] = (byte)(len >> 8);
            frame[2] = (byte)(len >> 16);
            frame[3] = 0;
            frame[4] = (byte)msgNo;
            frame[5] = (byte)(msgNo >> 8);
            _client.Send(frame);
        }

        /// <summary>The oldest received packet, or null when none waits. Thread-safe.</summary>
        public NetPacketRecv GetRecvPacket()
        {
            NetPacketRecv packet;
            return _recv.TryDequeue(out packet) ? packet : null;
        }

        internal void AddRecvPacket(NetPacketRecv packet)
        {
            _recv.Enqueue(packet);
        }
    }
}
