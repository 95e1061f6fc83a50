using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Issue 11 through the player and the server stand-in: pause and resume, a gateway gone and back,
    /// quit with the gateway link up, and the publisher's build (a copy of the player's output folder whose
    /// settings have IsAgent on).
    /// </summary>
    [Collection("server")]
    public class ComeBackTests
    {
        const string GatewayOk = "^连接网关服务器登录成功";

        /// <summary>Closes the notice and waits for the gateway login; the gateway link's tag ("gw HOST:PORT").</summary>
        static string LogIn(PlayerProcess p, ServerProcess server)
        {
            p.WaitFor("^进入主游戏$");
            p.Send("click Button_CloseNoticeButton");
            string link = server.WaitFor(@"^gw \S+ connected$").Replace(" connected", "");
            server.WaitFor("^" + Regex.Escape(link) + " <- REQ_GW_LOGIN .* account ");
            p.WaitFor(GatewayOk);
            return link;
        }

        /// <summary>Waits until the server has logged a line matching the regex (in any order with others).</summary>
        static void ServerLogged(ServerProcess server, string regex, double seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Regex.IsMatch(server.Output, regex, RegexOptions.Multiline))
            {
                Assert.True(DateTime.UtcNow < end, "server: no line matching /" + regex + "/; log:\n" + server.Output);
                Thread.Sleep(50);
            }
        }

        /// <summary>The player's line after the one that matches (the resume's next step).</summary>
        static string After(PlayerProcess p, string line)
        {
            var all = p.Lines;
            int i = all.LastIndexOf(line);
            return i >= 0 && i + 1 < all.Count ? all[i + 1] : null;
        }

        [Fact]
        public void Pause_marks_the_gateway_paused_and_resume_logs_in_to_the_gateway_again()
        {
            using var server = new ServerProcess();
            using var p = new PlayerProcess();
            string first = LogIn(p, server);

            p.Send("pause");
            p.WaitFor(@"^---->>>SetPauseApp \*+  True$");
            // Logged in: resuming asks the address again and logs in on a new link.
            p.Send("resume");
            p.WaitFor(@"^---->>>SetPauseApp \*+  False$");
            string resumed = p.WaitFor("程序从后台进入前台时 RequestGWAddr False$");
            p.WaitFor("^RequestGWAddr$");
            Assert.Equal("RequestGWAddr", After(p, resumed));
            p.WaitFor(GatewayOk);
            ServerLogged(server, "^" + Regex.Escape(first) + " closed$");
            string second = server.WaitFor(@"^gw \S+ <- REQ_GW_LOGIN .* account ").Split(' ')[1];
            Assert.NotEqual(first, "gw " + second);

            // The link down (closed by the gateway): resuming asks again too, before OnLostConnect's count runs out.
            server.Command("gw drop");
            p.Send("wait 0.2");
            p.Send("pause");
            p.Send("resume");
            resumed = p.WaitFor("程序从后台进入前台时 RequestGWAddr False$");
            p.WaitFor("^RequestGWAddr$");
            Assert.Equal("RequestGWAddr", After(p, resumed));
            p.WaitFor(GatewayOk);
            server.WaitFor(@"^gw \S+ <- REQ_GW_LOGIN .* account ");
        }

        [Fact]
        public void Gateway_gone_is_counted_out_by_OnLostConnect_retried_and_logged_in_again_when_back()
        {
            using var server = new ServerProcess();
            using var p = new PlayerProcess();
            string first = LogIn(p, server);

            var clock = Stopwatch.StartNew();
            server.Command("gw down");
            ServerLogged(server, "^" + Regex.Escape(first) + " closed$");
            // OnLostConnect counts the frames the link is down; the 51st (1.7 s at 30 fps) asks the address again.
            p.WaitFor("^当本地网络断开  OnLostConnect$");
            Assert.True(clock.Elapsed.TotalSeconds >= 1.3, "asked again after " + clock.Elapsed.TotalSeconds + " s");
            p.WaitFor("^RequestGWAddr$");
            // The gateway refuses: OnConnectedGWAddr's connect and its 5 retries fail.
            for (int i = 0; i < 6; i++) p.WaitFor("^获取网关服务器地址.    ERROR");
            server.Command("gw up");
            p.WaitFor(GatewayOk);
            string again = server.WaitFor(@"^gw \S+ <- REQ_GW_LOGIN .* account ");
            Assert.DoesNotContain(first + " <-", again);
        }

        [Fact]
        public void Quit_frees_the_game_server_and_gateway_clients_and_ends_the_process()
        {
            using var server = new ServerProcess();
            using var p = new PlayerProcess();
            string gw = LogIn(p, server);

            p.Send("quit");
            Assert.True(p.WaitExit(), "the player did not quit");
            Assert.Equal(0, p.ExitCode);
            var lines = p.Lines;
            int net = lines.IndexOf("关闭网络线程"), gwNet = lines.IndexOf("关闭GW 网络线程");
            Assert.True(net >= 0 && gwNet > net, p.Output);
            ServerLogged(server, "^" + Regex.Escape(gw) + " closed$");
        }

        [Fact]
        public void Publisher_build_logs_in_through_the_sdk_stand_in()
        {
            // The shipped settings have IsAgent off; the publisher's build is a copy of the player's output with it on.
            var output = ChildProcess.BuildOutput("Player");
            var cfgPath = Path.Combine("Resources", "globalcfg.xml");
            Assert.Contains("<IsAgent>false</IsAgent>", File.ReadAllText(Path.Combine(output, cfgPath)));
            var copy = PlayerProcess.NewDataDir();
            try
            {
                foreach (var f in Directory.GetFiles(output, "*", SearchOption.AllDirectories))
                {
                    var to = Path.Combine(copy, Path.GetRelativePath(output, f));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(f, to);
                }
                File.WriteAllText(Path.Combine(copy, cfgPath), File.ReadAllText(Path.Combine(copy, cfgPath)).Replace("<IsAgent>false", "<IsAgent>true"));
                var sdk = File.ReadAllLines(Path.Combine(copy, "fnsdk.cfg")).Select(l => l.Split('=', 2)).ToDictionary(kv => kv[0].Trim(), kv => kv[1].Trim());

                using var server = new ServerProcess();
                using var p = new PlayerProcess(folder: copy);
                p.WaitFor("^进入主游戏$");
                p.WaitFor(@"^\[FNSdk\] SetAndroidCallbackUnityObjectName GameCenter$");
                p.WaitFor(@"^\[FNSdk\] InitSupportFuncCallBackUnity$");
                p.WaitFor("^FNSdkInit$");
                p.Send("click Button_CloseNoticeButton");
                p.WaitFor("^LoginComplete:name=" + sdk["name"] + "@uid=" + sdk["uid"] + "@ext=" + sdk["ext"] + "$");
                p.WaitFor("^name=" + sdk["name"] + "$");
                p.WaitFor("^uid=" + sdk["uid"] + "$");
                p.WaitFor("^ext=" + sdk["ext"] + "$");
                p.WaitFor("^Login_1$");
                string account = server.WaitFor(@"LOGIN a= -> LOGIN \S+ \(new\)").Split(' ')[^2];
                p.WaitFor(@"^\[FNSdk\] LogLoginFinish " + sdk["uid"] + "$");
                p.WaitFor(@"^\[FNSdk\] LogSelectServer ");
                p.WaitFor(@"^\[FNSdk\] LogEnterGame " + account + " " + account + " ");
                p.WaitFor(@"^\[FNSdk\] LogCreateRole " + account + " " + account + " ");
                p.WaitFor(GatewayOk);

                p.Send("click Button_SwitchUser");
                p.WaitFor("^LoginOutSuccess:$");
                // Escape asks the SDK for its exit dialog; the stand-in has none, so the game quits.
                p.Send("key Escape");
                p.WaitFor(@"^\[FNSdk\] IsSupportFunction FUNC_showPlatformExitDialog$");
                Assert.True(p.WaitExit(), "the player did not quit");
                Assert.Contains("[FNSdk] ReleaseSDKAndExitApp", p.Lines);
            }
            finally { Directory.Delete(copy, true); }
        }
    }
}
