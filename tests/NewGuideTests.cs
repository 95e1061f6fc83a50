/*
 * Tests the guide shown in a new account's first match at two levels. NewGuideRuleTests drives
 * NewGuideMgr in-process: it sets PlayerSetting.NewGuideId and asserts which guide step and which
 * UINewGuide part each saved value gives. NewGuideJobTests runs the built player against the
 * server process and follows one account through the instruction, joystick and attack-button
 * steps, using sent commands and screen dumps. WaitFor on each process reads forward from its last
 * match, so a test must wait for lines in the order they are printed. The in-process test shares
 * singletons with its collection, so it always puts the saved id back to 3 and closes the guide
 * screen.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NewGuideMgr's rules in the in-process match: the step that follows each saved NewGuideId,
    /// ValidateGuide's bound (nothing after a saved 3) and a first match restarting an unfinished
    /// guide at the instruction.
    /// </summary>
    [Collection("MatchEngine")]
    public class NewGuideRuleTests
    {
        /// <summary>
        /// The collection's InProcessMatch fixture is taken as a parameter and not stored; the test
        /// reaches the match only through the singletons.
        /// </summary>
        public NewGuideRuleTests(InProcessMatch match) { }

        [Fact]
        public void Each_saved_id_opens_the_step_after_it_and_none_after_the_attack_button()
        {
            var setting = Singleton<PlayerSetting>.Instance;
            var ui = Singleton<UIManager>.Instance;
            var guide = NewGuideMgr.instance;
            // Close removes the guide screen and runs one frame, so the next case starts with no
            // UINewGuide open.
            void Close() { ui.CloseUI<UINewGuide>(); UnityEngine.Hosting.Host.Frame(); }
            // Shows looks the named part up through the screen's UIRefrence table;
            // activeInHierarchy requires the part and all of its parents to be active.
            bool Shows(string name) => ui.GetUI<UINewGuide>().GetComponent<UIRefrence>().GetRefrence<GameObject>(name).activeInHierarchy;
            try
            {
                // Each case is (saved id, expected step, part expected on screen). Ids 0, 1 and 2
                // each open the step after them. Ids 3 and 9, which lie past the bound, open no
                // screen, yet the step is still expected to read AttackBtn.
                var cases = new[] { (0, NewGuideType.Instruction, "GameObj_Instruction"), (1, NewGuideType.JoyStick, "GameObj_SlideGesture"),
                    (2, NewGuideType.AttackBtn, "GameObj_BtnArrow"), (3, NewGuideType.AttackBtn, null), (9, NewGuideType.AttackBtn, null) };
                foreach (var (saved, step, part) in cases)
                {
                    setting.NewGuideId = saved;
                    guide.CheckGameNewGuide();
                    Assert.Equal(step, guide.CurrentGuideType);
                    // A guide screen must exist exactly when a part is expected, so for 3 and 9
                    // GetUI must return null.
                    Assert.Equal(part != null, ui.GetUI<UINewGuide>() != null);
                    if (part == null) continue;
                    for (int i = 0; i < 12; i++) UnityEngine.Hosting.Host.Frame(); // the instruction shows after 0.3 s
                    // The message carries the saved id and the part name, so a failure names its
                    // case.
                    Assert.True(Shows(part), saved + ": " + part);
                    Close();
                }

                // A first match restarts an unfinished guide from the instruction, progress reset.
                setting.NewGuideId = 2;
                // InitGameNewGuide is the first-match entry point. With a saved 2 it is expected
                // to go back to the instruction and write 0 into NewGuideId.
                guide.InitGameNewGuide();
                Assert.Equal((NewGuideType.Instruction, 0), (guide.CurrentGuideType, setting.NewGuideId));
                for (int i = 0; i < 12; i++) UnityEngine.Hosting.Host.Frame();
                Close();
                // With the guide finished at 3, a first match opens no guide screen.
                setting.NewGuideId = 3;
                guide.InitGameNewGuide();
                Assert.Null(ui.GetUI<UINewGuide>());
            }
            finally
            {
                // Runs even after a failed assertion, leaving the shared PlayerSetting finished
                // and no guide screen open for other tests in the collection.
                setting.NewGuideId = 3;
                Close();
            }
        }
    }

    /// <summary>
    /// The guide of a brand-new account's first match, through the player and the server stand-in.
    /// </summary>
    [Collection("server")]
    public class NewGuideJobTests
    {
        /// <summary>
        /// Path prefix of the guide screen's root in a dump; parts are appended to it and matched
        /// as a path end by ScreenDump.Shows.
        /// </summary>
        const string Guide = "UINewGuide(Clone)/GameObj_Root/";

        /// <summary>
        /// The seconds are written in the invariant culture, so 0.4 never goes out as "0,4". A
        /// fresh dump is taken once the wait command is sent.
        /// </summary>
        static ScreenDump After(PlayerProcess p, double seconds)
        {
            p.Send("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return p.Screen();
        }

        /// <summary>
        /// Starts a match and checks the first step: the player logs the Instruction guide level
        /// and the server receives a pause. Then, 0.4 s later, the instruction's close button shows
        /// and the board text does not.
        /// </summary>
        static void StartShowsTheInstruction(PlayerProcess p, ServerProcess server)
        {
            p.Send("click Button_StartGame");
            p.WaitFor("当前引导等级>---- Instruction$");
            server.WaitFor("<- M_PAUSE_GAME yes=True$");
            var s = After(p, 0.4);
            Assert.True(s.Shows(Guide + "GameObj_Instruction/Button_CloseInstruction"));
            Assert.False(s.Shows(Guide + "GameObj_Board/GameObj_BoardRoot/Label_BoardContent"));
        }

        [Fact]
        public void A_first_match_goes_through_the_three_steps_hides_the_hint_during_a_goal_and_saves_the_progress()
        {
            // The player gets a fresh PlayerPrefs folder and therefore a brand-new account with no
            // saved guide id. Both processes are disposed when the test ends.
            using var server = new ServerProcess();
            using var p = new PlayerProcess();
            p.WaitFor("^进入主游戏$");
            StartShowsTheInstruction(p, server);
            // While the instruction is up, the server's status must report the match paused.
            Assert.Contains(" paused", server.Command("status"));

            p.Send("click Button_CloseInstruction");
            var s = After(p, 0.1);
            Assert.False(s.Shows(Guide + "GameObj_Instruction"));
            Assert.True(s.Shows(Guide + "GameObj_Board/GameObj_SlideGesture"));
            // The expected board text keeps the colour tags exactly as the label holds them.
            Assert.Equal("[f75d00]滑动摇杆[-][000000FF],控制球员移动方向[-]", s.Value("Label_BoardContent"));

            // The joystick step is done by a press, a drag held for 0.3 s and a release. After it
            // the server must receive an unpause, and the hint moves on to the attack button.
            p.Send("press GameObj_JoyStickFix");
            p.Send("drag GameObj_JoyStickFix -60 0"); // to the left: any direction counts
            p.Send("wait 0.3");
            p.Send("release GameObj_JoyStickFix");
            server.WaitFor("<- M_PAUSE_GAME yes=False$");
            Assert.DoesNotContain(" paused", server.Command("status"));
            s = After(p, 0.1);
            Assert.True(s.Shows(Guide + "GameObj_Board/GameObj_BtnArrow"));
            Assert.False(s.Shows(Guide + "GameObj_Board/GameObj_SlideGesture"));
            Assert.Equal("[000000FF]点击[-][f75d00]右侧按钮[-][000000FF],可以控制球员[-]", s.Value("Label_BoardContent"));

            // A goal's cut hides the hint; the cut's end (here skipped) brings it back.
            server.Command("goal 1 0");
            // Waits for a "cut goal" line printed after the line this player's previous WaitFor
            // matched.
            p.WaitFor("^cut goal$");
            Assert.False(After(p, 0.1).Shows("Label_BoardContent"));
            p.Send("click Button_SkipGoal");
            p.Send("wait 2.5"); // the replay starts 2 s after the goal banner
            p.Send("click Button_SkipReplay");
            p.WaitFor("^cut finish$");
            s = After(p, 0.6); // the buttons come back 0.5 s after the cut
            // Once the cut is skipped, both the hint text and the first action button must be back
            // on screen.
            Assert.True(s.Shows(Guide + "GameObj_Board/GameObj_BoardRoot/Label_BoardContent") && s.Shows("Button_Button1/Button"));

            // Key K is expected to finish the guide. The guide screen is gone, the player exits
            // with 0, and the saved NewGuideId is 3, the value the rule tests treat as finished.
            p.Send("key K");
            Assert.DoesNotContain(After(p, 0.3).Items, it => it.Path.Contains("UINewGuide"));
            // Stop closes the input and waits for the exit before the prefs file is read.
            Assert.Equal(0, p.Stop());
            Assert.Equal(3, PlayerProcess.Prefs(p.DataDir).GetProperty("Ints").GetProperty("NewGuideId").GetInt32());
        }

        [Fact]
        public void Kick_out_and_match_end_close_the_guide_and_an_unfinished_guide_restarts_next_match()
        {
            using var server = new ServerProcess();
            using var p = new PlayerProcess();
            p.WaitFor("^进入主游戏$");
            StartShowsTheInstruction(p, server);
            // A kick from the server brings up a dialog, whose title is checked, and removes every
            // guide object.
            server.Command("kick");
            var s = After(p, 0.3);
            Assert.Equal("挂机提醒", s.Value("Label_Title"));
            Assert.DoesNotContain(s.Items, it => it.Path.Contains("UINewGuide"));

            // After the dialog is confirmed, the next match starts at the instruction again,
            // because the guide was not finished.
            p.Send("click Button_SureButton");
            StartShowsTheInstruction(p, server);
            // A tap on the board's mask also ends the joystick step, and play resumes.
            p.Send("click Button_CloseInstruction");
            p.Send("click Button_BoradMask");
            server.WaitFor("<- M_PAUSE_GAME yes=False$");
            // Ending the match from the server shows the match-end screen with no guide object
            // left.
            server.Command("end");
            s = After(p, 0.3);
            Assert.True(s.Shows("UIMatchEnd(Clone)/Label_Exp"));
            Assert.DoesNotContain(s.Items, it => it.Path.Contains("UINewGuide"));
            Assert.Equal(0, p.Stop());
        }
    }
}
