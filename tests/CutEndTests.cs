/*
 * Tests the match's cut scenes, replay, half time, broadcasts and ping loop, and the end of a
 * match as the player shows it, at three levels. CutManagerRuleTests drives a bare CutManager with
 * counting cuts. CutInMatchTests runs on the shared in-process match: it pushes server messages
 * with Push, then advances frames with Pump, Frames or Host.Frame until a camera, label, position
 * or private counter shows the expected state. CutEndJobTests drives a player process and the
 * server's console through MatchJobTests.InMatch and reads screen dumps and logs. Singletons such
 * as MatchData, GameModule and UIManager carry state from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using message;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
    /// <summary>CutManager's queue: one cut at a time once Play enables it; Skip ends the playing one.</summary>
    public class CutManagerRuleTests
    {
        /// <summary>
        /// A cut that counts how often the manager plays and ends it. Play still runs the base
        /// Play; PlayEnd sets IsFinish itself, which is the flag the manager and Skip read.
        /// </summary>
        class Cut : BaseCut
        {
            public int Plays, Ends;
            public override void Play() { base.Play(); Plays++; }
            public override void PlayEnd() { Ends++; IsFinish = true; }
        }

        [Fact]
        public void Cuts_play_in_turn_after_Play_and_Skip_ends_only_an_unfinished_current_cut()
        {
            var m = new CutManager();
            // A type 2 reply adds nothing, while type 1 adds a GoalCut. The queue is then cleared
            // so that the two counting cuts are the only entries.
            m.AddCut(new m_cutscenes_toc { type = 2 });
            Assert.Empty(m.Cuts); // only goals are cuts
            m.AddCut(new m_cutscenes_toc { type = 1 });
            Assert.IsType<GoalCut>(Assert.Single(m.Cuts));
            m.Cuts.Clear();
            Cut a = new Cut(), b = new Cut();
            m.Cuts.Enqueue(a);
            m.Cuts.Enqueue(b);
            // Before Play has been called, Update starts nothing, even with cuts waiting.
            m.Update();
            Assert.Equal(0, a.Plays); // not yet enabled
            m.Play();
            m.Update();
            // The second Update shows that an unfinished current cut blocks the queue: a is not
            // played again and b is not started.
            m.Update();
            Assert.Equal((1, 0), (a.Plays, b.Plays)); // b waits for a
            // Skip on an unfinished cut calls its PlayEnd once, which marks it finished, so the
            // next Update moves on to b.
            m.Skip();
            Assert.Equal(1, a.Ends);
            m.Update();
            Assert.Equal(1, b.Plays);
            // When the current cut is already finished, Skip leaves it alone, so PlayEnd is not
            // called a second time.
            b.IsFinish = true;
            m.Skip();
            Assert.Equal(0, b.Ends); // already finished
            m.Cuts.Enqueue(new Cut());
            // Clear drops queued cuts, so a later Update has nothing to play.
            m.Clear();
            m.Update();
            Assert.Empty(m.Cuts);
        }
    }

    /// <summary>
    /// Goal, replay, half time, broadcasts and the ping loop in the in-process match (InProcessMatch),
    /// where camera, positions and timings can be read.
    /// </summary>
    [Collection("MatchEngine")]
    public class CutInMatchTests
    {
        /// <summary>
        /// The match fixture is shared by the collection, so scores, the timer and open UIs carry
        /// over between tests. The tests therefore compare against values read at their start.
        /// </summary>
        readonly InProcessMatch match;
        public CutInMatchTests(InProcessMatch match) { this.match = match; }

        /// <summary>
        /// Takes the open UI of type T, or else the main one. It is null when neither exists, which
        /// is why callers check it before reading text.
        /// </summary>
        static UIRefrence Refs<T>() where T : BaseUI => (Singleton<UIManager>.Instance.GetUI<T>() ?? Singleton<UIManager>.Instance.GetMain<T>())?.GetComponent<UIRefrence>();
        /// <summary>
        /// Throws NullReferenceException when the UI is not up, so it is only called after Refs has
        /// been checked or the UI is known to be shown.
        /// </summary>
        static string Text<T>(string name) where T : BaseUI => Refs<T>().GetRefrence<UILabel>(name).text;
        /// <summary>
        /// Transform.Find also finds inactive children, so the camera objects can be read whether
        /// they are on or off. Only the "Cameras" root must be active for GameObject.Find.
        /// </summary>
        static GameObject Cam(string path) => GameObject.Find("Cameras").transform.Find(path).gameObject;

        [Fact]
        public void MatchReplayer_plays_back_the_recorded_positions_from_replayTime_before_the_last_frame_at_half_speed()
        {
            // The ball and the body are made outside the match and destroyed in finally, so the
            // recording touches nothing of the running match.
            var ballGo = new GameObject("RecBall");
            new GameObject("shadow").transform.parent = ballGo.transform;
            var ball = ballGo.AddComponent<Ball>();
            var body = new GameObject("RecPlayer");
            var anim = body.AddComponent<Animator>();
            try
            {
                var r = new MatchReplayer();
                r.StartRecord(new[] { body.transform, null }, ball); // a null entry is skipped
                r.Resume();
                // This records 41 frames 0.1 s apart, covering times 0 to 4 s. The ball's x equals
                // the recorded time and the body's z is 0.2·i, twice that x, which the later check
                // of body z against 2·ball x relies on.
                for (int i = 0; i <= 40; i++)
                {
                    ball.transform.position = new Vector3(0.1f * i, 0.15f, 1);
                    body.transform.position = new Vector3(0, 0, 0.2f * i);
                    r.AddInfo(0.1f * i, 0.1f);
                }
                bool ended = false;
                // A 1 s replay plays the recorded window from 3 s to 4 s. The animator is frozen
                // to speed 0 while it plays and set back to 1 at the end.
                r.Replay(() => ended = true, 1f);
                Assert.Equal(0f, anim.speed);
                var seen = new List<(float ball, float body)>();
                while (!ended)
                {
                    Host.Frame();
                    // Only frames on which Update reports playing are sampled; the 200-sample cap
                    // turns a replay that never ends into a failure instead of a hang.
                    if (r.Update()) seen.Add((ball.transform.position.x, body.transform.position.z));
                    Assert.True(seen.Count < 200, "no end");
                }
                // From 1 s before the last frame (4 s) to it, at half speed, interpolated between frames.
                float step = Time.deltaTime * r.playSpeed;
                Assert.InRange(seen[0].ball, 2.9f + step - 0.001f, 3f + step + 0.001f);
                Assert.InRange(seen[seen.Count - 1].ball, 4f - step - 0.001f, 4f);
                for (int i = 1; i < seen.Count; i++) Assert.Equal(step, seen[i].ball - seen[i - 1].ball, 3);
                Assert.All(seen, s => Assert.Equal(2 * s.ball, s.body, 3));
                Assert.Equal(1f, anim.speed);
                // After the replay ends, the replayer goes back to recording.
                Assert.Equal(ReplayStatus.Recording, r.status);

                // Fewer than 10 frames: nothing plays, the end comes at once.
                r.StartRecord(new[] { body.transform }, ball);
                r.Resume();
                r.AddInfo(5, 0.1f);
                ended = false;
                r.Replay(() => ended = true, 1f);
                Assert.True(ended);
                Assert.NotEqual(ReplayStatus.Playing, r.status);
                // Pause and Skip while nothing plays must not throw.
                r.Pause();
                r.Skip(); // no replay plays: nothing to end
            }
            finally
            {
                UnityEngine.Object.Destroy(ballGo);
                UnityEngine.Object.Destroy(body);
            }
        }

        [Fact]
        public void A_goal_follows_the_scorer_shows_him_replays_the_seconds_before_and_the_finish_returns_to_the_match_camera()
        {
            var data = Singleton<MatchData>.Instance;
            const int pid = 3, assist = 0;
            // The goal counts are read first because earlier tests in the collection may already
            // have scored.
            int home = data.HomeTeam.goal, goals = data.GetGoal(pid);
            var ball = Ball.instance;
            // The ball's path before the goal: x from 5 to 13.95 in 6 s.
            for (int i = 0; i < 180; i++)
            {
                // At 0.05 per frame the ball moves 1.5 units per second of match, ending at 13.95
                // after 180 frames.
                ball.Reset(new Vector3(5 + 0.05f * i, 0, 20));
                Host.Frame();
            }
            float goalX = ball.transform.position.x;
            // An opponent holds the ball: the sector lights him, is hidden through the cut and back after it.
            match.Push((int)MessageType.M_TRIGGER, new m_triggering_event_toc { event_id = 1, start_id = 5 });
            // Trigger event 1 with start_id 5 makes player 5 the holder, so the holder sector has
            // someone to light before the cut.
            InProcessMatch.Pump(() => data.CurrentHolder == 5);
            var sector = Host.FindActive("PlayerSector(Clone)").transform.Find("GameObject/SectorMesh").gameObject;
            match.Push((int)MessageType.M_CUT, new m_cutscenes_toc { type = 1, playerid = pid, teamid = 0, another_playerid = assist });
            InProcessMatch.Pump(() => Cam("OutMatchCamera").activeSelf);
            Assert.Equal(MatchStatus.OutMatch, MatchManager.Instance.currentStatus);
            // One more frame lets the cut hide the sector before it is checked.
            Host.Frame();
            Assert.False(sector.activeInHierarchy);
            Assert.Equal((home + 1, goals + 1), (data.HomeTeam.goal, data.GetGoal(pid)));
            var scorer = MatchPlayerManager.instance.GetPlayer(pid);
            Assert.Equal((scorer.Name, "后卫", (goals + 1).ToString(), data.GetPName(assist)), (Text<UIMatch>("Label_GoalerName0"), Text<UIMatch>("Label_GoalerPos0"),
                Text<UIMatch>("Label_GoalerNumber0"), Text<UIMatch>("Label_GoalerName1")));
            Assert.True(Refs<UIMatch>().GetRefrence<GameObject>("GameObj_Goal").activeSelf);
            // The scorer's side (home, 0..3) celebrates, the other side is dejected.
            foreach (var p in MatchPlayerManager.instance.Players)
            {
                var state = p.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                // Each player must be in one of the listed states. States whose second digit is
                // below 5 (90, 91, 92) go with ids below 4, the home side, and 95 and 97 go with
                // the rest.
                Assert.Contains(new[] { "90", "91", "92", "95", "97" }, s => state.IsName(s) && (p.PlayerID < 4) == (s[1] < '5'));
            }

            var follow = Cam("OutMatchCamera").GetComponent<Game.Cameras.FollowCamera>();
            Assert.Same(scorer.transform, follow.target);
            InProcessMatch.Pump(() => Refs<UIMatch>().GetRefrence<GameObject>("GameObj_Goal2").activeSelf);
            // Once the second goal panel shows, the follow camera has settled at the scorer's
            // position plus its offset.
            Assert.True(Vector3.Distance(scorer.transform.position + follow.RelativePos, follow.transform.position) < 0.1f);
            var replayBanner = Refs<UIMatch>().GetRefrence<GameObject>("GameObj_Replay");
            InProcessMatch.Pump(() => replayBanner.activeSelf);
            Assert.Equal(MatchCameraStatus.Replay, MatchCameraManager.Instance.CurrentStatus);
            Assert.False(Cam("OutMatchCamera").activeSelf || Cam("MatchCamera").activeSelf);
            // Only one camera under ReplayCamera is active, so the replay is seen from a single
            // view.
            Assert.Single(Cam("ReplayCamera").GetComponentsInChildren<Camera>(), c => c.gameObject.activeSelf);

            // The replay starts 5 s of the match before the goal and ends at the goal, at half speed.
            float start = Time.time;
            var xs = new List<float>();
            // The ball's x is sampled on every frame until the replay banner hides.
            InProcessMatch.Pump(() => { xs.Add(ball.transform.position.x); return !replayBanner.activeSelf; });
            // The replay starts 5 s of match before the goal: 5 × 1.5 = 7.5 units back, so 13.95 −
            // 7.5 = 6.45.
            Assert.InRange(xs[0], goalX - 5 * 1.5f - 0.1f, goalX - 5 * 1.5f + 0.1f);
            Assert.InRange(xs[xs.Count - 1], goalX - 0.1f, goalX + 0.001f);
            // Five seconds of match played at half speed take about 10 s.
            Assert.InRange(Time.time - start, 9.8f, 10.2f);
            Assert.Equal(MatchStatus.OutMatch, MatchManager.Instance.currentStatus);

            // The client asked to finish the cut (GoalCut.PlayEnd); the server's answer resumes the match.
            match.Push((int)MessageType.M_FINISH_CUT, new m_finish_cutscenes_toc());
            InProcessMatch.Pump(() => MatchManager.Instance.currentStatus == MatchStatus.Playing);
            InProcessMatch.Pump(() => sector.activeInHierarchy);
            Assert.True(Cam("MatchCamera").activeSelf);
            Assert.Equal(MatchCameraStatus.Playing, MatchCameraManager.Instance.CurrentStatus);
            // After the cut, no player is left driving its position from root motion.
            Assert.All(MatchPlayerManager.instance.Players, p => Assert.False(p.GetComponent<Animator>().applyRootMotion));
        }

        [Fact]
        public void Half_time_stops_the_players_sets_the_clock_to_half_and_counts_down_the_break()
        {
            // A move on its way, then the half: the players stand where the half finds them.
            var sync = new m_entity_synchronization_event_toc { timestamp = MatchTimer.instance.RealTime + 200 };
            for (int pid = 0; pid < 8; pid++) sync.movement_event_list.Add(new p_movement_event { pos_x = 2000, pox_z = 2000, vel_x = 500 });
            match.Push((int)MessageType.M_SYNCHRONIZE_STATE, sync);
            match.Push((int)MessageType.M_MID_PLAYER, new m_midfielder_toc { count_down = 5 });
            InProcessMatch.Pump(() => Text<UIMatch>("Label_StartDesc") == "中场休息");
            // The half-time message sets the clock to exactly half the match's total time.
            Assert.Equal(Singleton<GameData>.Instance.MatchTotalTime / 2, MatchTimer.instance.RealTime);
            Assert.Equal("下半场", Text<UIMatch>("Label_T"));
            Assert.Equal("5", Text<UIMatch>("GameObj_CountDown"));
            var at = MatchPlayerManager.instance.Players.Select(p => p.transform.position).ToList();
            // Thirty frames are one second here: the countdown drops from 5 to 4 while every
            // position stays the same.
            match.Frames(30);
            Assert.Equal(at, MatchPlayerManager.instance.Players.Select(p => p.transform.position));
            Assert.Equal("4", Text<UIMatch>("GameObj_CountDown"));
        }

        [Fact]
        public void Broadcasts_show_in_turn_one_per_wait_interval_then_the_banner_hides()
        {
            // Two broadcasts arrive together; the banner shows them one after the other, not at
            // once.
            match.Push((int)MessageType.M_BROADCAST, new m_system_broadcast_toc { content = "first" });
            match.Push((int)MessageType.M_BROADCAST, new m_system_broadcast_toc { content = "second" });
            InProcessMatch.Pump(() => Refs<UISystemNotice>() != null && Text<UISystemNotice>("Label_Notice") == "first");
            var notice = Refs<UISystemNotice>().GetRefrence<GameObject>("GameObj_Notice");
            var tween = Refs<UISystemNotice>().GetRefrence<TweenPosition>("GameObj_NoticeTween");
            float shown = Time.time;
            Host.Frame();
            Assert.True(tween.transform.localPosition.x > 0 && tween.transform.localPosition.x < tween.from.x); // sliding in
            InProcessMatch.Pump(() => Text<UISystemNotice>("Label_Notice") == "second");
            // The second text replaces the first after about 18 s, and the banner hides after a
            // second 18 s, at about 36 s.
            Assert.InRange(Time.time - shown, 17.9f, 18.1f);
            Assert.True(notice.activeSelf);
            InProcessMatch.Pump(() => !notice.activeSelf);
            Assert.InRange(Time.time - shown, 35.9f, 36.1f);
        }

        [Fact]
        public void The_ping_loop_counts_failed_checks_in_a_row_and_the_sixth_shows_the_disconnect_box()
        {
            var module = Singleton<GameModule>.Instance;
            // LastPingTime and LoseCnt are private, so they are read and set by reflection.
            FieldInfo last = typeof(GameModule).GetField("LastPingTime", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo lose = typeof(GameModule).GetField("LoseCnt", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<bool> box = () => Singleton<UIManager>.Instance.GetUI<UIMessageBox>()?.gameObject.activeSelf == true;
            // This puts the last answer 20 s back, past the 15 s after which each check counts as
            // failed.
            void Stale() => last.SetValue(module, Time.realtimeSinceStartup - 20);
            try
            {
                // A second login reply starts the loop again: the running one stops, one loop runs.
                module.StartPing();
                match.Frames(20);
                Assert.Equal(0, lose.GetValue(module));

                // No answer for 15 s: each check (one per 0.2 s) counts, an answer clears the count.
                Stale();
                // Eighteen frames are about 0.6 s, so 2 to 4 checks at 0.2 s apart have counted by
                // then.
                match.Frames(18);
                Assert.InRange((int)lose.GetValue(module), 2, 4);
                Assert.Equal("连接已断开", Singleton<UIManager>.Instance.MsgUI.GetComponent<UIRefrence>().GetRefrence<UILabel>("Label_Tip").text);
                Assert.False(box());
                // The answer is stamped with the current real time in units of 1/10000 s, and
                // receiving it resets the failure count to 0.
                match.Push((int)MessageType.M_PING, new m_server_ping_toc { server_ping = (int)(Time.realtimeSinceStartup * 10000) });
                InProcessMatch.Pump(() => (int)lose.GetValue(module) == 0);
                Assert.False(box());
                Stale();
                int frames = 0;
                InProcessMatch.Pump(() => { frames++; return box(); });
                // Six checks 0.2 s apart take 1.2 s, about 36 frames at 30 frames per second.
                Assert.InRange(frames, 30, 44); // 6 checks in a row, 0.2 s apart
                Assert.Equal(("断线通知", "与游戏服务器断开连接"), (Text<UIMessageBox>("Label_Title"), Text<UIMessageBox>("Label_Content")));
                match.Frames(12);
                // After the sixth failure the loop stops, so the count stays at 6 however many
                // frames pass.
                Assert.Equal(6, lose.GetValue(module)); // the loop has ended
            }
            finally
            {
                // Closes the box, clears the ping and restarts the loop, so later tests in the
                // collection start with a running loop and no box.
                Singleton<UIManager>.Instance.CloseUI<UIMessageBox>();
                Singleton<GameData>.Instance.ServerPing = 0;
                module.StartPing();
            }
        }
    }
}

namespace Tests
{
    /// <summary>
    /// Issue 8's jobs through the player and the server stand-in's console: goal with its skip
    /// buttons, match end, kick-out and a lost connection, each in a match of a returning user.
    /// </summary>
    [Collection("server")]
    public class CutEndJobTests
    {
        /// <summary>
        /// The login screen is recognised by its start button being shown.
        /// </summary>
        static bool AtLogin(ScreenDump s) => s.Shows("UILogin(Clone)/Button_StartGame/Btn1");

        [Fact]
        public void Goal_shows_the_scorer_and_the_skip_buttons_cut_goal_screen_and_replay_short_back_to_the_match()
        {
            MatchJobTests.InMatch((p, server) =>
            {
                System.Threading.Thread.Sleep(1000); // a second of the match recorded for the replay
                server.Command("goal 1 0 2");
                var s = p.ScreenUntil(d => d.Shows("GameObj_Goal/Label_GoalerName0"));
                Assert.Equal(("Tester", "前锋", "1"), (s.Value("Label_GoalerName0"), s.Value("Label_GoalerPos0"), s.Value("Label_GoalerNumber0")));
                Assert.False(string.IsNullOrEmpty(s.Value("Label_GoalerName1")));
                p.Send("click Button_SkipGoal");
                p.WaitFor("^使用回放相机$"); // the replay, 2 s after the goal screen
                Assert.True(p.Screen().Shows("GameObj_Replay/Button_SkipReplay"), p.Output);
                p.Send("click Button_SkipReplay");
                server.WaitFor("<- M_FINISH_CUT type=1");
                p.WaitFor("^cut finish$");
                p.WaitFor("^使用比赛相机$");
                s = p.ScreenUntil(d => d.Shows("GameObj_Top/Label_Score")); // shown again 0.5 s after the finish
                Assert.Equal("1 : 0", s.Value("GameObj_Top/Label_Score"));
                Assert.False(s.Shows("GameObj_Replay/Button_SkipReplay"));
                // Although both skip buttons were pressed, the finish request was sent only once.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(server.Output, "<- M_FINISH_CUT"));
                server.Command("goal 5 1"); // no assist: the second scorer's slot is hidden, not left from the first goal
                s = p.ScreenUntil(d => d.Shows("GameObj_Goal/Label_GoalerName0"));
                Assert.False(s.Shows("Label_GoalerName1"), p.Output);
            });
        }

        [Fact]
        public void Match_end_shows_the_servers_result_and_its_button_leaves_for_the_login_screen()
        {
            MatchJobTests.InMatch((p, server) =>
            {
                server.Command("end"); // a draw: 40 exp, 580 + 40 of 600 is level 2 with 20 of 800
                var s = p.ScreenUntil(d => d.Value("UIMatchEnd(Clone)/Label_Exp") == "+40");
                Assert.Equal(("0", "0", "Lv.2", "Tester"), (s.Value("Label_SelfScore"), s.Value("Label_OpponentScore"),
                    s.Value("Label_Lv"), s.Value("Label_MvpName")));
                Assert.True(s.Shows("GameObj_LevelUp"));
                // 20 of the 800 needed for the next level gives 20 / 800 = 0.025.
                Assert.Equal("0.025", s.Value("Slider_Exp"));
                // One score row for each of the 8 players.
                Assert.Equal(8, s.Items.Count(it => it.Path.EndsWith("/Label_Score") && it.Path.Contains("/StatItem")));
                Assert.Equal(("Tester", "6.0"), (s.Value("StatItem1/Label_Name"), s.Value("StatItem1/Label_Score")));
                Assert.False(s.Shows("UIMatch(Clone)/GameObj_Top/Label_Score"));
                p.Send("click Button_Quit");
                p.ScreenUntil(AtLogin);
                server.WaitFor("^match .* closed$");
            });
        }

        [Fact]
        public void Kick_out_quits_the_match_and_shows_the_kick_out_text_over_the_login_screen()
        {
            MatchJobTests.InMatch((p, server) =>
            {
                server.Command("kick");
                // The test waits for the login screen and the kick-out box together, because the
                // box opens over that screen.
                var s = p.ScreenUntil(d => AtLogin(d) && d.Shows("Label_Content"));
                Assert.Equal(("挂机提醒", "离开比赛时间过长，被踢出本场比赛。"), (s.Value("Label_Title"), s.Value("Label_Content")));
                server.WaitFor("^match .* closed$");
            });
        }

        [Fact]
        public void Lost_connection_shows_the_tips_then_the_disconnect_box_whose_button_quits_to_login()
        {
            MatchJobTests.InMatch((p, server) =>
            {
                server.Command("stop");
                // The short tip shows first, before the box that carries the content label.
                p.ScreenUntil(d => d.Value("UIMsg(Clone)/Label_Tip") == "连接已断开" && !d.Shows("Label_Content"));
                var s = p.ScreenUntil(d => d.Shows("Label_Content"));
                Assert.Equal(("断线通知", "与游戏服务器断开连接"), (s.Value("Label_Title"), s.Value("Label_Content")));
                // The disconnect box offers only the confirm button.
                Assert.False(s.Shows("Button_Cancel/Btn1"));
                p.Send("click Button_SureButton");
                s = p.ScreenUntil(AtLogin);
                Assert.False(s.Shows("Label_Content"));
            });
        }
    }
}
