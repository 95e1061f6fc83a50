/*
 * Drives the role centre end to end. Run writes a saved login into a fresh PlayerPrefs folder and,
 * when asked, seeds the server's accounts.json with the same account and the three Roles. It then
 * starts both processes and hands them to the test's job. Expected values are computed from the
 * shipped XML config tables and the Roles array, so the assertions follow the tables. The
 * in-process tests reuse Roles and Row, so the two levels expect the same roles and rows.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The role centre through the player with the server stand-in, as a user runs it: the login
    /// screen's "my centre", the role pages, the attributes and records panels, back, and an error
    /// answer. The account is a saved one that the server knows with three roles.
    /// </summary>
    [Collection("server")]
    public class RoleCentreJobTests
    {
        /// <summary>
        /// Path prefixes of the centre and record screens in a dump.
        /// </summary>
        const string Centre = "UIRoleCenter(Clone)/", Record = "UIRoleCenterRecord(Clone)/";
        /// <summary>(role id, pos, level, exp) of the saved account's three roles.</summary>
        internal static readonly (int id, int pos, int lv, int exp)[] Roles = { (71, 1, 3, 250), (72, 2, 10, 1200), (73, 4, 5, 0) };

        /// <summary>The first row of a shipped config table that matches.</summary>
        internal static XElement Row(string table, Func<XElement, bool> match) =>
            XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources/config/" + table + ".xml")).Root.Descendants().First(match);
        /// <summary>
        /// A reads an attribute as a string, or null when the row has no attribute of that name.
        /// </summary>
        static string A(XElement e, string name) => (string)e.Attribute(name);
        /// <summary>
        /// Formats v/of with at most three decimals in the invariant culture, the form the slider
        /// values are compared in; for instance 250 over 1000 gives "0.25".
        /// </summary>
        static string Ratio(float v, float of) => (v / of).ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>Runs the job with the server knowing (or not) the player's saved account.</summary>
        static void Run(string account, bool known, Action<ServerProcess, PlayerProcess> job)
        {
            // When the account is known, the server folder gets one account with password pw, id
            // 7, and one role entry per Roles item, in the same order.
            var serverDir = PlayerProcess.NewDataDir();
            if (known)
                File.WriteAllText(Path.Combine(serverDir, "accounts.json"), "[{\"Name\":\"" + account + "\",\"Password\":\"pw\",\"Id\":7,\"Roles\":["
                    + string.Join(",", Roles.Select(r => $"{{\"RoleId\":{r.id},\"Pos\":{r.pos},\"Level\":{r.lv},\"Exp\":{r.exp}}}")) + "]}]");
            var dir = PlayerProcess.NewDataDir();
            // The player starts with the account and password already in its string prefs, so
            // opening the centre needs no typing at the login screen.
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"Strings\":{\"Account\":\"" + account + "\",\"pdw\":\"pw\"}}");
            try
            {
                // These usings sit inside the try, so both processes are disposed before the
                // finally deletes the player's folder.
                using var server = new ServerProcess(serverDir);
                using var p = new PlayerProcess(dir);
                // Every job begins once the player has logged that it entered the main game.
                p.WaitFor("^进入主游戏$");
                job(server, p);
            }
            finally { Directory.Delete(dir, true); }
        }

        /// <summary>Opens the centre and waits for the role list (and the 0.2 s before the loading hides).</summary>
        static ScreenDump OpenCentre(PlayerProcess p)
        {
            p.Send("click Button_MyCenter");
            // This line is logged once the role-list reply has been applied; the 0.3 s that follow
            // let the loading hide.
            p.WaitFor("^_InitGameCenter returned$");
            p.Send("wait 0.3");
            return p.Screen();
        }

        /// <summary>
        /// Checks that role i of Roles is shown. Name, sex, height, type and speciality come from
        /// the RoleAttrConfig row of its position. The level and exp come from Roles, set against
        /// the EXP of its level in PlayerLevelConfig. The slider sits at exp/need, and dot i is
        /// lit.
        /// </summary>
        static void AssertRole(ScreenDump s, int i)
        {
            var (_, pos, lv, exp) = Roles[i];
            var attr = Row("RoleAttrConfig", e => A(e, "Pos") == pos.ToString());
            // Need is parsed as a float, and the exp label is compared with that float's own
            // string form.
            var need = float.Parse(A(Row("PlayerLevelConfig", e => A(e, "LV") == lv.ToString()), "EXP"));
            Assert.Equal(A(attr, "Name"), s.Value(Centre + "Label_Name"));
            Assert.Equal(A(attr, "Sex"), s.Value(Centre + "Label_Sex"));
            Assert.Equal(A(attr, "Height") + "cm", s.Value(Centre + "Label_Height"));
            Assert.Equal(A(attr, "Type"), s.Value(Centre + "Label_StengthDegree"));
            Assert.Equal(A(attr, "GoodAt"), s.Value(Centre + "Label_GoodAt"));
            // Positions are single digits, so Roles gives p_01, p_02 and p_04.
            Assert.Equal("p_0" + pos, s.Value(Centre + "Sprite_Pos"));
            Assert.Equal("Lv." + lv, s.Value(Centre + "Label_Lv"));
            Assert.Equal(exp + "/" + need, s.Value(Centre + "Label_EXP"));
            Assert.Equal(Ratio(exp, need), s.Value(Centre + "Slider_Exp"));
            Assert.True(s.Shows(Centre + "GameObj_Dark_" + i + "/GameObj_HighLight"));
        }

        [Fact]
        public void My_centre_shows_loading_then_the_first_role_and_the_arrows_page_with_wrap()
        {
            Run("rc1", true, (server, p) =>
            {
                p.Send("click Button_MyCenter");
                // This dump is taken right after the click, before the reply, so the loading label
                // and animation must both show.
                var s = p.Screen();
                Assert.True(s.Shows("Label_Loading") && s.Shows("Sprite_LoadingAnim"));
                // The server must log the role-list request for rc1 and a reply with three roles.
                server.WaitFor("M_VIEW_ROLE_LIST a=rc1 -> M_VIEW_ROLE_LIST 3 roles");
                p.WaitFor("^_InitGameCenter returned$");
                p.Send("wait 0.3");
                s = p.Screen();
                Assert.False(s.Shows("Label_Loading"));
                AssertRole(s, 0);
                // Left from the first role wraps to the last, index 2; right from there wraps back
                // to 0.
                p.Send("click Button_LeftArrow");
                AssertRole(p.Screen(), 2);
                p.Send("click Button_RightArrow");
                AssertRole(p.Screen(), 0);
                // A quarter second passes before the next arrow click, longer than the buttons'
                // 0.2 s cool-down.
                p.Send("wait 0.25");
                p.Send("click Button_RightArrow");
                AssertRole(p.Screen(), 1);
            });
        }

        [Fact]
        public void Attributes_panel_shows_the_roles_small_attributes_and_closes()
        {
            // Label and slider names of the panel, and their RoleSmallAttrConfig columns.
            var columns = new (string ui, string col)[] { ("Speed", "speed"), ("Power", "power"), ("Adjust", "agile"), ("Jump", "boundce"),
                ("Endurance", "endurance"), ("PassBall", "pass"), ("ShootBall", "shootTec"), ("DragBall", "steals"), ("ShootPower", "ShootPower"),
                ("SpadeBall", "slidingTackle"), ("DriverBall", "dribbleTec"), ("BlockBall", "intercept"), ("DriverBallSpeed", "dribbleSpeed"), ("Stare", "marker") };
            Run("rc1", true, (server, p) =>
            {
                OpenCentre(p);
                // One step right selects role 1 (pos 2, level 10), whose RoleSmallAttrConfig row
                // gives every expected value.
                p.Send("click Button_RightArrow");
                p.Send("click Button_RoleAttr");
                var s = p.Screen();
                var row = Row("RoleSmallAttrConfig", e => A(e, "pos") == "2" && A(e, "level") == "10");
                foreach (var (ui, col) in columns)
                {
                    Assert.Equal(A(row, col), s.Value("UIRoleCenterAttr(Clone)/Label_" + ui));
                    // Each slider shows the value over 150; a value of 75, for instance, gives
                    // "0.5".
                    Assert.Equal(Ratio(float.Parse(A(row, col)), 150), s.Value("UIRoleCenterAttr(Clone)/Slider_" + ui));
                }
                p.Send("click Button_Close");
                p.Send("wait 0.1"); // the panel goes at the end of the frame
                s = p.Screen();
                Assert.DoesNotContain(s.Items, it => it.Path.Contains("UIRoleCenterAttr"));
                // Closing the panel returns to the centre still on role 1.
                AssertRole(s, 1);
            });
        }

        [Fact]
        public void Records_panel_shows_three_pages_paged_by_arrows_and_swipes_and_closes()
        {
            Run("rc1", true, (server, p) =>
            {
                OpenCentre(p);
                // Opening the records asks the server for the statistics of the role shown, 71,
                // which is role 0.
                p.Send("click Button_Record");
                server.WaitFor("M_VIEW_ROLE_STATISTIC a=rc1 roleid=71 -> M_VIEW_ROLE_STATISTIC");
                p.WaitFor("^_InitGameCenter returned$");
                var s = p.Screen();
                var titles = new[] { "今日数据", "周记录", "生涯记录" };
                for (int i = 0; i < 3; i++)
                {
                    // Path of record page i under the scroll view; pages 0 to 2 carry the three
                    // titles in order.
                    string page = Record + "ScrollView_Item/Trans_Item/Item_" + i + "_RoleCenterRecordItem/";
                    Assert.Equal(titles[i], s.Value(page + "Label_Title"));
                    int matches = int.Parse(s.Value(page + "Label_Num"));
                    var wdl = s.Value(page + "Label_Result").Split('/').Select(int.Parse).ToArray();
                    // The w/d/l result must add up to the match count. The win rate is
                    // wins*100/matches with one decimal, so 3 wins in 8 gives 37.5%.
                    Assert.Equal(matches, wdl.Sum());
                    Assert.Equal((wdl[0] * 100f / matches).ToString("#0.0") + "%", s.Value(page + "Label_WinRat"));
                }
                Assert.True(s.Shows(Record + "GameObj_Dark_0/GameObj_HighLight"));
                // Left from page 0 wraps to page 2.
                p.Send("click " + Record + "Button_LeftArrow");
                Assert.True(p.Screen().Shows(Record + "GameObj_Dark_2/GameObj_HighLight"));
                // A swipe right of most of a page centres the page before; the arrow steps on from it.
                p.Send("drag Item_2_RoleCenterRecordItem 600 0");
                Assert.True(p.Screen().Shows(Record + "GameObj_Dark_1/GameObj_HighLight"));
                p.Send("click " + Record + "Button_RightArrow");
                Assert.True(p.Screen().Shows(Record + "GameObj_Dark_2/GameObj_HighLight"));
                // Closing the records returns to the centre on role 0.
                p.Send("click " + Record + "Button_Close");
                p.Send("wait 0.1");
                s = p.Screen();
                Assert.DoesNotContain(s.Items, it => it.Path.Contains("UIRoleCenterRecord"));
                AssertRole(s, 0);
            });
        }

        [Fact]
        public void Unknown_account_gets_the_error_tip_and_back_returns_to_login()
        {
            // No accounts.json is written for this run, so the server does not know the account.
            Run("nobody", false, (server, p) =>
            {
                p.Send("click Button_MyCenter");
                server.WaitFor("M_VIEW_ROLE_LIST a=nobody -> MSG_ERROR 2$"); // Err.UnknownAccount
                // The player logs the error code and shows the same text as its tip. The level
                // label stays empty because no role was loaded.
                p.WaitFor("^login1 errcode=2$");
                var s = p.Screen();
                Assert.Equal("login1 errcode=2", s.Value("Label_Tip"));
                Assert.Equal("", s.Value(Centre + "Label_Lv"));
                // Back closes the centre and returns to login, where the saved account name is
                // shown.
                p.Send("click Button_Back");
                s = p.Screen();
                Assert.DoesNotContain(s.Items, it => it.Path.Contains("UIRoleCenter"));
                Assert.Equal("nobody", s.Value("UILogin(Clone)/Label_UID"));
            });
        }
    }
}
