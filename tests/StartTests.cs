/*
 * Drives the player as a subprocess through its console commands. Boot waits for the log line that
 * marks the main game, then dumps the screen, and the assertions read label and input values from
 * that dump. Some tests stop the process first and then read the preferences it saved in its data
 * folder. Expected names and the version come from the XML files beside the test assembly.
 * StartMusicTests instead runs the start scene in-process and points PERSISTENT_DATA_PATH at a
 * fresh folder, restoring the old value afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start and the login screen, run through the player as a user would: boot, read the
    /// screen, click and type, Escape.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The nickname input on the login screen's clone, read and typed into by every test here.
        /// </summary>
        const string Input = "UILogin(Clone)/Input_UserName";

        /// <summary>
        /// Every Name attribute of the root's children in the random-name config; any name the
        /// screen shows or saves must be in this list.
        /// </summary>
        static readonly List<string> Names = XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources/config/RandomNameConfig.xml"))
            .Root.Elements().Select(e => (string)e.Attribute("Name")).ToList();

        /// <summary>
        /// Reloads globalcfg.xml on each call and returns the text of one root child; a missing tag
        /// gives null.
        /// </summary>
        static string Setting(string tag) => (string)XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources/globalcfg.xml")).Root.Element(tag);

        static ScreenDump Boot(PlayerProcess p)
        {
            // Taking the screen before this line could catch the loading UI rather than the
            // finished login screen.
            p.WaitFor("^进入主游戏$");
            return p.Screen();
        }

        [Fact]
        public void Start_shows_the_login_screen_and_keeps_the_nickname()
        {
            var dir = PlayerProcess.NewDataDir();
            try
            {
                // A preset account in the prefs file, which the login screen must show as its UID
                // label.
                File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"Strings\":{\"Account\":\"100042\"}}");
                string first;
                using (var p = new PlayerProcess(dir))
                {
                    var s = Boot(p);
                    Assert.False(s.Shows("LoadingUI"));
                    // The label joins the version text from globalcfg.xml with GameConfig.Version,
                    // in that order.
                    Assert.Equal(Setting("version") + GameCfg.GameConfig.Version, s.Value("UILogin(Clone)/Label_ClientVersionTxt"));
                    first = s.Value(Input, "input");
                    Assert.Contains(first, Names);
                    Assert.Equal("100042", s.Value("UILogin(Clone)/Label_UID"));
                    Assert.Equal("欢迎来到街头足球！\n本测试服每天开放，比赛中请勿长时间离开。\n祝你玩得开心。", s.Value("Label_NoticeText"));
                    // A clean stop before the second run, so that run reads the prefs this one
                    // wrote.
                    Assert.Equal(0, p.Stop());
                }
                using (var p = new PlayerProcess(dir))
                    Assert.Equal(first, Boot(p).Value(Input));
            }
            finally { Directory.Delete(dir, true); }
        }

        /// <summary>
        /// Reads Strings.NickName from the prefs JSON; GetProperty throws if either key is absent.
        /// </summary>
        static string SavedName(PlayerProcess p) => PlayerProcess.Prefs(p.DataDir).GetProperty("Strings").GetProperty("NickName").GetString();

        [Fact]
        public void Random_name_button_shows_a_new_name_and_saves_it()
        {
            using var p = new PlayerProcess();
            var before = Boot(p).Value(Input);
            // Names repeat at random: click until one differs (21 names can be picked), past
            // the button's 0.2 s cool-down.
            string picked = before;
            // Ten tries at most; each waits 0.25 s first, so every click lands after the 0.2 s
            // cool-down.
            for (int i = 0; i < 10 && picked == before; i++)
            {
                p.Send("wait 0.25");
                p.Send("click Button_RandomName");
                picked = p.Screen().Value(Input);
            }
            Assert.NotEqual(before, picked);
            Assert.Contains(picked, Names);
            Assert.Equal(0, p.Stop());
            // Read only after Stop, so the file holds what the exiting player saved.
            Assert.Equal(picked, SavedName(p));
        }

        [Fact]
        public void Typed_name_is_saved_on_start()
        {
            using var p = new PlayerProcess();
            Boot(p);
            // The start button saves what is typed; the login itself fails here, with no server.
            p.Send("type Input_UserName 球王 Lee");
            p.Send("click Button_StartGame");
            Assert.Equal("球王 Lee", p.Screen().Value(Input));
            Assert.Equal(0, p.Stop());
            Assert.Equal("球王 Lee", SavedName(p));
        }

        [Fact]
        public void Escape_quits_and_frees_both_network_clients()
        {
            using (var p = new PlayerProcess())
            {
                Boot(p);
                p.Send("key Escape");
                // The player must exit by itself, with code 0.
                Assert.True(p.WaitExit(), "the player did not quit");
                Assert.Equal(0, p.ExitCode);
                // Both shutdown lines must be logged: the first is waited for, the second only
                // looked up in the lines already read.
                p.WaitFor("^关闭网络线程$");
                Assert.Contains("关闭GW 网络线程", p.Lines);
            }
        }
    }
    /// <summary>
    /// The start run in-process as the player starts it, for what the screen does not show.
    /// </summary>
    [Collection("Engine")]
    public class StartMusicTests
    {
        [Fact]
        public void Start_asks_for_the_menu_music()
        {
            var dir = PlayerProcess.NewDataDir();
            // Saved so the finally block can put it back even when an assertion fails.
            var old = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
            try
            {
                // Reset before and after, so neither earlier nor later Engine tests see this
                // scene's objects or singletons.
                UnityEngine.Hosting.Host.Reset();
                Program.StartScene();
                // One frame lets the started objects run before their AudioSource is read.
                UnityEngine.Hosting.Host.Frame();
                var back = GameCenter.instance.GetComponent<UnityEngine.AudioSource>();
                Assert.Equal("Music_menu", back.clip.name);
                Assert.True(back.loop && back.isPlaying);
            }
            finally
            {
                UnityEngine.Hosting.Host.Reset();
                System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", old);
                Directory.Delete(dir, true);
            }
        }
    }
}
