/*
 * Runs the game client as a PlayerProcess against a ServerProcess and checks each login outcome by
 * matching log lines on both sides and reading the client's screen dump. Each test waits for the
 * client's main-game line and clicks the notice's close button, after which the server list is
 * fetched. What happens next depends on how the server was set up: through commands sent to it, or
 * through account and prefs files written into data directories beforehand. The "server"
 * collection keeps these tests from running in parallel with other tests in that collection.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Logging in through the player's own start against the server stand-in: the server list on
    /// closing the notice, the auto login (Login_1), the gateway link and the start game (Login_2).
    /// </summary>
    [Collection("server")]
    public class LoginTests
    {
        /// <summary>
        /// Anchored at the start only, so it matches the gateway login line whatever the client
        /// prints after it.
        /// </summary>
        const string GatewayOk = "^连接网关服务器登录成功";

        /// <summary>
        /// The close click is sent only after the exact main-game line has appeared, and every
        /// login step the tests await comes after it.
        /// </summary>
        static void CloseNotice(PlayerProcess p)
        {
            p.WaitFor("^进入主游戏$");
            p.Send("click Button_CloseNoticeButton");
        }

        [Fact]
        public void First_login_saves_a_new_account_reaches_the_gateway_and_the_next_start_reuses_it()
        {
            // Both player runs share one data directory, so the second start reads the prefs the
            // first one saved.
            var dir = PlayerProcess.NewDataDir();
            try
            {
                using var server = new ServerProcess();
                string account;
                using (var p = new PlayerProcess(dir))
                {
                    CloseNotice(p);
                    p.WaitFor("^login1 success.$");
                    p.WaitFor(GatewayOk);
                    // The first heartbeat goes out as soon as the login is OK.
                    p.WaitFor(@"^\*\*\*\* OnGWLoginHeratBeat ------>>>> ");
                    // Stop returns the exit code, and the process has ended before Prefs reads the
                    // saved file below.
                    Assert.Equal(0, p.Stop());
                }
                var prefs = PlayerProcess.Prefs(dir).GetProperty("Strings");
                account = prefs.GetProperty("Account").GetString();
                Assert.False(string.IsNullOrEmpty(prefs.GetProperty("pdw").GetString()));
                // At the first login the saved account is still empty ("a="), and the server logs
                // a newly made account; the parentheses are escaped for the regex.
                server.WaitFor("LOGIN a= -> LOGIN " + account + @" \(new\)$");
                server.WaitFor("QUERY_GW_ADDR a=" + account);
                server.WaitFor("REQ_GW_LOGIN name=.* account " + account);
                server.WaitFor("<- GW_HEARTBEAT$");

                // This run does not call CloseNotice, so it can check that the login screen shows
                // the saved account before the notice is closed.
                using (var p = new PlayerProcess(dir))
                {
                    p.WaitFor("^进入主游戏$");
                    Assert.Equal(account, p.Screen().Value("UILogin(Clone)/Label_UID"));
                    p.Send("click Button_CloseNoticeButton");
                    // No "(new)" this time, because the saved account and password log in as they
                    // are.
                    server.WaitFor("LOGIN a=" + account + " -> LOGIN " + account + "$");
                    p.WaitFor(GatewayOk);
                    p.Send("click Button_StartGame");
                    server.WaitFor("/login a=" + account + " -> match ");
                    p.WaitFor("^login2 sucess =");
                    var s = p.Screen();
                    Assert.Equal("登陆成功", s.Value("Label_Tip"));
                    // The match scene load has begun (its loading text, or past it the match connect).
                    Assert.True(s.Shows("Label_Loading") || p.Output.Contains("gamehost="), p.Output);
                }
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void Server_list_refusal_shows_the_reason_and_stays_on_the_notice()
        {
            using var server = new ServerProcess();
            // Sent before the player starts, so the very first list request is refused with this
            // reason.
            server.Command("serverlist refuse 服务器维护中");
            using var p = new PlayerProcess();
            CloseNotice(p);
            server.WaitFor("get_server_list.php -> succ -1");
            p.WaitFor("^http://127.0.0.1:9903/get_server_list.php$");
            // ScreenUntil keeps dumping the screen until the content label shows, because the
            // dialog can come after the log line.
            var s = p.ScreenUntil(d => d.Shows("Label_Content"));
            Assert.Equal("系统通知", s.Value("Label_Title"));
            Assert.Equal("服务器维护中", s.Value("Label_Content"));
            Assert.True(s.Shows("Label_NoticeText"));
            // The refusal ends the flow before the first login, so Login_1 never appears among the
            // client's lines.
            Assert.DoesNotContain("Login_1", p.Lines);
        }

        [Fact]
        public void Server_list_with_the_server_down_shows_the_error()
        {
            // No ServerProcess is started, so nothing answers on port 9903, and the error the
            // client shows names that port.
            using var p = new PlayerProcess();
            CloseNotice(p);
            p.WaitFor("^Warning: Error:");
            var s = p.Screen();
            Assert.Equal("系统错误", s.Value("Label_Title"));
            Assert.Contains("9903", s.Value("Label_Content"));
            Assert.True(s.Shows("Label_NoticeText"));
        }

        [Fact]
        public void Login_with_a_wrong_saved_password_logs_the_servers_error_code()
        {
            var serverDir = PlayerProcess.NewDataDir();
            // The server is seeded with u100001 under a password that differs from the one the
            // player has saved below.
            File.WriteAllText(Path.Combine(serverDir, "accounts.json"), "[{\"Name\":\"u100001\",\"Password\":\"right\",\"Id\":100001,\"Roles\":[]}]");
            var dir = PlayerProcess.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"Strings\":{\"Account\":\"u100001\",\"pdw\":\"wrong\"}}");
            try
            {
                using var server = new ServerProcess(serverDir);
                using var p = new PlayerProcess(dir);
                CloseNotice(p);
                server.WaitFor("LOGIN a=u100001 -> MSG_ERROR 3$"); // Err.BadPassword
                // The client logs the same code 3 it received, and the success line is never
                // printed.
                p.WaitFor("^login1 errcode=3$");
                Assert.DoesNotContain("login1 success.", p.Lines);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void Gateway_refusing_the_key_shows_the_failure_tip()
        {
            using var server = new ServerProcess();
            // Makes the gateway refuse the key handed out by the first login, which the server
            // logs as an unknown key.
            server.Command("gw badkey on");
            using var p = new PlayerProcess();
            CloseNotice(p);
            server.WaitFor("REQ_GW_LOGIN name=.* unknown key");
            p.WaitFor("^OnGWLogin failure$");
            Assert.Equal("OnGWLogin failure !!! 1", p.Screen().Value("Label_Tip"));
            Assert.DoesNotContain(p.Lines, l => l.StartsWith("连接网关服务器登录成功"));
        }
    }
}
