/*
 * Acts as the server side of the client's TCP protocol over loopback. Each test accepts the
 * connection a NetManager opens, writes raw frames to it and reads the frames the client sends. It
 * then pumps NetManager.Update until registered handlers have the decoded messages. Frame and
 * ReadFrame write and parse the same 6-byte header, and PumpUntil bounds every wait to 5 s.
 * Dispose closes every accepted peer and stops the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game;
using GNetwork;
using message;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The client's networking (NetManager, NetReqGWLoginManager over GNetwork) against a raw
    /// TcpListener on 127.0.0.1 that plays the server. Frames: 3-byte LE body length, flag byte,
    /// 2-byte LE message number, protobuf body.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, which is read back through Port.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<TcpClient> _peers = new List<TcpClient>();

        public NetworkTests()
        {
            _listener.Start();
        }

        public void Dispose()
        {
            foreach (var p in _peers)
                p.Close();
            _listener.Stop();
        }

        int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        /// <summary>One frame as the servers send it.</summary>
        internal static byte[] Frame(int msgNo, object msg)
        {
            var ms = new MemoryStream();
            ProtoBuf.Serializer.NonGeneric.Serialize(ms, msg);
            int len = (int)ms.Length;
            // Bytes 0–2 hold the body length little-endian and byte 3 stays zero. Bytes 4–5 hold
            // the message number. A 300-byte body gives 0x2C, 0x01, 0x00, and lengths above
            // 16,777,215 do not fit.
            var frame = new byte[6 + len];
            frame[0] = (byte)len; frame[1] = (byte)(len >> 8); frame[2] = (byte)(len >> 16);
            frame[4] = (byte)msgNo; frame[5] = (byte)(msgNo >> 8);
            ms.ToArray().CopyTo(frame, 6);
            return frame;
        }

        static byte[] ReadExactly(Stream s, int n)
        {
            var buf = new byte[n];
            // Stream.Read may return fewer bytes than asked, so reading loops. A zero return means
            // the stream ended and fails the test.
            for (int got = 0, r; got < n; got += r)
                Assert.True((r = s.Read(buf, got, n - got)) > 0, "peer stream ended");
            return buf;
        }

        /// <summary>Reads one frame the client sent: its number and body.</summary>
        internal static int ReadFrame(Stream s, out byte[] body)
        {
            byte[] h = ReadExactly(s, 6);
            // The client must send a zero flag byte.
            Assert.Equal(0, h[3]);
            body = ReadExactly(s, h[0] | h[1] << 8 | h[2] << 16);
            return h[4] | h[5] << 8;
        }

        /// <summary>Calls update until done, or fails after 5 s.</summary>
        internal static void PumpUntil(Action update, Func<bool> done)
        {
            // Sleeping 5 ms between updates gives socket data time to arrive without spinning.
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                update();
                Thread.Sleep(5);
            }
        }

        /// <summary>Connects a fresh NetManager; the callback must come on an Update call, on this thread.</summary>
        NetManager Connect(out NetworkStream peer)
        {
            var net = new NetManager();
            // The callback checks it runs on this thread, and the 50 ms wait with no result shows
            // it is held until Update rather than raised when the connection completes.
            int thread = Thread.CurrentThread.ManagedThreadId;
            var results = new List<bool>();
            net.Connect("127.0.0.1", Port, ok => { Assert.Equal(thread, Thread.CurrentThread.ManagedThreadId); results.Add(ok); });
            var client = _listener.AcceptTcpClient();
            _peers.Add(client);
            client.ReceiveTimeout = 5000;
            peer = client.GetStream();
            Thread.Sleep(50);
            Assert.Empty(results);
            PumpUntil(net.Update, () => results.Count > 0);
            Assert.Equal(new[] { true }, results);
            Assert.True(net.IsConnected);
            return net;
        }

        [Fact]
        public void MessagesTravelBothWaysWithTheirFields()
        {
            var net = Connect(out var peer);
            try
            {
                // The login request is decoded on the peer side to check its fields survive
                // encoding.
                net.Send((int)MessageType.M_LOGIN, new m_login_tos { name = "ally", key = "k-42", game_mode = GameMode.Free4v4 });
                Assert.Equal((int)MessageType.M_LOGIN, ReadFrame(peer, out byte[] body));
                var tos = ProtoBuf.Serializer.Deserialize<m_login_tos>(new MemoryStream(body));
                Assert.Equal(("ally", "k-42", GameMode.Free4v4), (tos.name, tos.key, tos.game_mode));

                var got = new List<m_login_toc>();
                net.RegHandler<m_login_toc>((int)MessageType.M_LOGIN, got.Add);
                // A user_id of 9,000,000,000, above the 32-bit unsigned range, checks 64-bit
                // values. Negative coordinates are also sent.
                var toc = new m_login_toc { user_id = 9000000000UL, sync_internal = 200, count_down = 3, hide_ai_icon = true };
                toc.ball_pos.x = -150; toc.ball_pos.z = 2310;
                toc.user_list.Add(new p_user_info { id = 9000000000UL, player_id = 2, name = "Kim", goals = 1, energy_max = 100 });
                toc.user_list[0].player_pos.y = -700;
                peer.Write(Frame((int)MessageType.M_LOGIN, toc));
                // An empty message checks that a decoded list with no entries is still a non-null,
                // empty list.
                peer.Write(Frame((int)MessageType.M_LOGIN, new m_login_toc()));
                PumpUntil(net.Update, () => got.Count == 2);

                m_login_toc a = got[0];
                // ball_pos.y was never set and comes back 0.
                Assert.Equal((9000000000UL, 200, 3, true, -150, 0, 2310), (a.user_id, a.sync_internal, a.count_down, a.hide_ai_icon, a.ball_pos.x, a.ball_pos.y, a.ball_pos.z));
                p_user_info u = Assert.Single(a.user_list);
                Assert.Equal((9000000000UL, 2, "Kim", 1, 100, -700), (u.id, u.player_id, u.name, u.goals, u.energy_max, u.player_pos.y));
                Assert.NotNull(got[1].user_list);
                Assert.Empty(got[1].user_list);
            }
            finally
            {
                // The manager is destroyed in finally, so a failed assert does not leave it
                // connected.
                net.Destory();
            }
        }

        [Fact]
        public void SplitJoinedAndUnknownFramesAreHandled()
        {
            var net = Connect(out var peer);
            try
            {
                var first = new List<string>();
                var second = new List<string>();
                // Two handlers are registered under the two message constants. The equal lists
                // later show both receive every broadcast.
                MessageCallbackMappings.MessageHandler<m_system_broadcast_toc> h1 = m => first.Add(m.content), h2 = m => second.Add(m.content);
                net.RegHandler((int)MessageType.M_BROADCAST, h1);
                net.RegHandler((int)MsgType.SystemBroadcast, h2);

                // One frame in two writes: nothing until the rest arrives.
                byte[] f = Frame((int)MessageType.M_BROADCAST, new m_system_broadcast_toc { content = "split" });
                // Only the first 4 bytes, part of the header, are sent. After 100 ms, Update must
                // deliver nothing.
                peer.Write(f, 0, 4);
                peer.Flush();
                Thread.Sleep(100);
                net.Update();
                Assert.Empty(first);
                peer.Write(f, 4, f.Length - 4);
                PumpUntil(net.Update, () => first.Count == 1);

                // An unknown number and two frames in one write: the unknown one is dropped.
                var joined = new MemoryStream();
                // Number 4321 has no handler. The frames after it still decode, so an unknown body
                // is skipped by its length.
                joined.Write(Frame(4321, new m_system_broadcast_toc { content = "unknown" }));
                joined.Write(Frame((int)MessageType.M_BROADCAST, new m_system_broadcast_toc { content = "a" }));
                joined.Write(Frame((int)MessageType.M_BROADCAST, new m_system_broadcast_toc { content = "b" }));
                peer.Write(joined.ToArray());
                PumpUntil(net.Update, () => first.Count == 3);
                Assert.Equal(new[] { "split", "a", "b" }, first);
                Assert.Equal(first, second);

                // Removing one handler leaves the other on the number.
                net.UnRegHandler((int)MessageType.M_BROADCAST, h2);
                peer.Write(Frame((int)MessageType.M_BROADCAST, new m_system_broadcast_toc { content = "c" }));
                PumpUntil(net.Update, () => first.Count == 4);
                // After h2 is removed, only the first list receives "c".
                Assert.Equal(3, second.Count);

                // A remote close ends the connection.
                peer.Close();
                // Closing the peer must make IsConnected false within the pump's 5 s.
                PumpUntil(net.Update, () => !net.IsConnected);
            }
            finally
            {
                net.Destory();
            }
        }
    }
}
