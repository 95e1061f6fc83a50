using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using GNetwork;
using message;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules issue 11's jobs rest on, in-process: how GameModule splits the SDK's login reply
    /// (through its LoginComplete listener), and the gateway reconnect counts of SendHeartPack and
    /// OnConnectedGWAddr, against a TcpListener playing a gateway that never answers. GameCenter
    /// never wakes here, so the address requests it would start are only logged.
    /// </summary>
    [Collection("Engine")]
    public class ComeBackRuleTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        readonly StringWriter log = new StringWriter();
        readonly TextWriter stdout = Console.Out;
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly GameCenter center;

        static GameModule Module => Singleton<GameModule>.Instance;
        static NetReqGWLoginManager Gw => NetReqGWLoginManager.instance;
        static object Call(string method, params object[] args) => typeof(GameModule).GetMethod(method, Any).Invoke(Module, args);
        static object Field(object o, string name) => o.GetType().GetField(name, Any).GetValue(o);
        static void SetField(string name, object value) => typeof(GameModule).GetField(name, Any).SetValue(Module, value);

        public ComeBackRuleTests()
        {
            Host.Reset();
            Console.SetOut(TextWriter.Synchronized(log));
            var holder = new GameObject("GameCenter");
            holder.SetActive(false);
            GameCenter.instance = center = holder.AddComponent<GameCenter>();
            Gw.SetGWState(GWLoginState.CONNECT_NONE);
            SetField("linkTotalTimes", 0);
            SetField("connectGatewayTime", 0);
            listener.Start();
        }

        public void Dispose()
        {
            Gw.Disconnect();
            Gw.SetGWState(GWLoginState.CONNECT_NONE);
            listener.Stop();
            Console.SetOut(stdout);
            Host.Reset();
        }

        int Count(string line) => log.ToString().Split('\n').Count(l => l.TrimEnd('\r') == line);

        static void PumpUntil(Func<bool> done) => NetworkTests.PumpUntil(Gw.Update, done);

        /// <summary>Connects the gateway manager to the listener; the peer's side of the link.</summary>
        NetworkStream Link(NetReqGWLoginManager.ConnectedCB cb = null)
        {
            Gw.SetIp("127.0.0.1");
            Gw.SetPort(((IPEndPoint)listener.LocalEndpoint).Port);
            bool called = false;
            Gw.Connect(ok => { called = true; cb?.Invoke(ok); });
            var peer = listener.AcceptTcpClient();
            peer.ReceiveTimeout = 5000;
            PumpUntil(() => called);
            Assert.True(Gw.IsConnected);
            return peer.GetStream();
        }

        [Fact]
        public void LoginComplete_splits_on_at_or_the_sdk_separator_and_cuts_after_the_last_brace()
        {
            bool agent = GlobalCfg.IsAgent;
            GlobalCfg.IsAgent = true;
            try
            {
                var sdk = new GameObject("GameCenter").AddComponent<FNSdkCallbackUnity>();
                Call("FNSdkInit");
                var data = Singleton<GameData>.Instance;

                // As the SDK stand-in answers, from its own settings, on the next frame.
                var cfg = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "fnsdk.cfg")).Select(l => l.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1]);
                FNSdk.Instance().Login();
                Host.Frame();
                Assert.Equal((cfg["name"], cfg["uid"], cfg["ext"]), (data.Agent_Uname, data.Agent_UID, data.Agent_ext));

                var login = ((Dictionary<string, Action<string>>)Field(sdk, "listeners"))["LoginComplete"];
                login(" name = Kim @uid=7@ext=a&b=c@uid=8");
                Assert.Equal(("Kim", "8", "a&b"), (data.Agent_Uname, data.Agent_UID, data.Agent_ext));
                login("name=Lee" + FNSdkCallbackUnity.SeparatorChar + "uid=9" + FNSdkCallbackUnity.SeparatorChar + "ext={\"k\":1}} tail");
                Assert.Equal(("Lee", "9", "{\"k\":1}}"), (data.Agent_Uname, data.Agent_UID, data.Agent_ext));
                Assert.Equal(3, Module.FNSdkLoginDic.Count);
                Assert.Throws<IndexOutOfRangeException>(() => login("name=Ann@uid"));
                Assert.Throws<KeyNotFoundException>(() => login("name=Ann@ext=x"));
                Assert.Equal("Ann", data.Agent_Uname);
            }
            finally { GlobalCfg.IsAgent = agent; }
        }

        [Fact]
        public void SendHeartPack_asks_again_after_five_silent_heartbeats_once_an_interval_at_most_six_times()
        {
            var peer = Link();
            Gw.ReviceHeartTime = -1000; // the last answer long ago, on an earlier link
            Call("OnGWLoginOk");
            Gw.SendHeartTime = 0;
            Call("SendHeartPack");
            Assert.Equal((int)MessageType.GW_HEARTBEAT, NetworkTests.ReadFrame(peer, out byte[] body));
            Assert.Empty(body);
            Assert.True(Gw.IsConnected);
            // The next heartbeat is due 10 s later.
            Assert.InRange(Gw.SendHeartTime - Time.realtimeSinceStartup, 9.9f, 10f);

            // Five heartbeats (50 s) without an answer on a live link: dropped, the address asked again.
            Gw.ReviceHeartTime = Time.realtimeSinceStartup - NetReqGWLoginManager.HeartPackTime * 5 - 1;
            Gw.SendHeartTime = 0;
            Call("SendHeartPack");
            Assert.False(Gw.IsConnected);
            Assert.Equal(0, peer.Read(new byte[1], 0, 1));
            Assert.Equal(1, Count("RequestGWAddr"));
            Call("SendHeartPack");
            Assert.Equal(1, Count("RequestGWAddr")); // the next try waits a heartbeat interval
            for (int i = 0; i < 7; i++)
            {
                Gw.SendHeartTime = 0;
                Call("SendHeartPack");
            }
            Assert.Equal(6, Count("RequestGWAddr"));

            // An answer ends the run of tries; a later silence gets six more.
            Call("OnGWHeratBeat", new GWHeartBeat());
            Gw.SendHeartTime = 0;
            Call("SendHeartPack");
            Assert.Equal(6, Count("RequestGWAddr"));
            Gw.ReviceHeartTime = Time.realtimeSinceStartup - NetReqGWLoginManager.HeartPackTime * 5 - 1;
            Call("SendHeartPack");
            Assert.Equal(7, Count("RequestGWAddr"));
        }

        [Fact]
        public void OnConnectedGWAddr_retries_a_failed_connect_five_times_and_quit_frees_the_link()
        {
            const string failed = "获取网关服务器地址.    ERROR..**********";
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            Gw.SetIp("127.0.0.1");
            Gw.SetPort(((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            Call("OnConnectedGWAddr", false); // the first connect failed
            PumpUntil(() => Count(failed) == 6);
            Thread.Sleep(300);
            Gw.Update();
            Assert.Equal(6, Count(failed));
            Assert.Equal(5, log.ToString().Split('\n').Count(l => l.Contains("GNetwork: connect to")));

            // A connect that works logs in with the key and resets the count.
            Gw.SetKey("k-11");
            var cb = (NetReqGWLoginManager.ConnectedCB)Delegate.CreateDelegate(typeof(NetReqGWLoginManager.ConnectedCB), Module, "OnConnectedGWAddr");
            var peer = Link(cb);
            Assert.Equal((int)MessageType.REQ_GW_LOGIN, NetworkTests.ReadFrame(peer, out _));
            Assert.Equal(GWLoginState.CONNECT_OK, NetReqGWLoginManager.CurrentGWState);
            Assert.Equal(0, (int)Field(Module, "connectGatewayTime"));

            // Quit frees the gateway client: the link ends and its threads with it.
            var link = Field(Gw.NetClient, "_link");
            var threads = new[] { (Thread)Field(link, "reader"), (Thread)Field(link, "writer") };
            typeof(GameCenter).GetMethod("OnApplicationQuit", Any).Invoke(center, null);
            Assert.Equal(0, peer.Read(new byte[1], 0, 1));
            Assert.All(threads, t => Assert.False(t.IsAlive));
            Assert.Equal(1, Count("关闭GW 网络线程"));
        }
    }
}
