/*
 * Tests the match at three levels. MatchData's rules are checked on a hand-built login reply with
 * no engine. The match is then played in-process through InProcessMatch, with a loopback
 * TcpListener acting as the match server. Finally, a full start game runs through PlayerProcess
 * and ServerProcess. InProcessMatch is created once as the MatchEngine collection fixture: its
 * constructor starts the scene, connects the client to the listener and pumps frames until the
 * match screen exists, while a background thread answers M_LOGIN and records input messages.
 * MatchRuleTests push server messages with Push, run frames with Pump or Frames, and then read
 * screen objects, singletons and recorded inputs. Because that state carries over between tests,
 * tests that change ping, status or a player put them back in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game;
using message;
using UnityEngine;
using UnityEngine.Hosting;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
    /// <summary>MatchData's team, side and position rules (no engine needed).</summary>
    public class MatchDataRuleTests
    {
        /// <summary>
        /// Builds a login reply for players 0 to total − 1. The one at selfPid gets id 77 to match
        /// user_id and the others get 1000 + pid; each has energy_max 90 + pid, and goals are taken
        /// from the list by pid, 0 past its end.
        /// </summary>
        static MatchData Data(int total, int selfPid, params int[] goals)
        {
            var toc = new m_login_toc { user_id = 77 };
            for (int pid = 0; pid < total; pid++)
                toc.user_list.Add(new p_user_info { id = pid == selfPid ? 77UL : 1000UL + (ulong)pid, player_id = pid, energy_max = 90 + pid, goals = pid < goals.Length ? goals[pid] : 0 });
            var d = new MatchData();
            d.InitData(toc);
            return d;
        }

        [Fact]
        public void Teams_split_at_half_the_players_and_the_users_half_is_home()
        {
            // Eight players split into home 0–3 and away 4–7, so the user at 5 is away. Home goals
            // are 1 + 0 + 2 + 0 = 3 and away goals 0 + 3 + 0 + 0 = 3.
            var d = Data(8, 5, 1, 0, 2, 0, 0, 3);
            Assert.Equal(8, d.Total);
            Assert.True(d.ShowAI); // the login reply does not hide the AI icon
            Assert.False(d.IsHome);
            Assert.Same(d.AwayTeam, d.SelfTeam);
            Assert.Same(d.HomeTeam, d.OpponentTeam);
            Assert.Equal(3, d.HomeTeam.goal);
            Assert.Equal(3, d.AwayTeam.goal);
            Assert.Equal(2, d.GetGoal(2));
            // Player 6 has energy_max 90 + 6 = 96.
            Assert.Equal(96, d.GetInfo(6).Energy);
            Assert.True(d.IsHomeTeam(3));
            Assert.False(d.IsHomeTeam(4));
            Assert.True(d.IsSelfTeam(4) && d.IsSelfTeam(7) && !d.IsSelfTeam(0) && !d.IsSelfTeam(3));
            // The two-player form is true for 1 and 2, both home, even though the user is away,
            // and false for 3 and 4, which fall on either side of the split.
            Assert.True(d.IsSelfTeam(1, 2) && !d.IsSelfTeam(3, 4));
            Assert.True(d.IsSelf(5) && !d.IsSelf(4));
            Assert.Same(d.HomeTeam, d.GetTeam(0));
            Assert.Same(d.HomeTeam, d.GetOpponentTeam(6));
            Assert.Equal(AttackSide.Right, d.GetAttackSide(1));
            Assert.Equal(AttackSide.Left, d.GetAttackSide(6));

            // With ten players the split is at 5, so the user at 4 is on the home side.
            var home = Data(10, 4);
            Assert.True(home.IsHome);
            Assert.Same(home.HomeTeam, home.SelfTeam);
            Assert.True(home.IsSelfTeam(0) && !home.IsSelfTeam(5));
        }

        [Fact]
        public void Holder_decides_defending_and_goals_and_energy_update_by_player()
        {
            // The user at 1 is home. Read from the asserts: with home's 2 holding, the user's side
            // is not defending and away 6 is; with 6 holding, it is the other way round.
            var d = Data(8, 1);
            d.CurrentHolder = 2;
            Assert.False(d.InDefend());
            Assert.True(d.InDefend(6));
            d.CurrentHolder = 6;
            Assert.True(d.InDefend());
            Assert.False(d.InDefend(5));

            // The second argument picks the team (0 home, 1 away). Pid 9 is past the eight
            // players, so only the away count rises, leaving home 1 and away 2.
            d.UpdateGoal(1, 0);
            d.UpdateGoal(6, 1);
            d.UpdateGoal(9, 1); // a team goal with no known scorer
            Assert.Equal(1, d.HomeTeam.goal);
            Assert.Equal(2, d.AwayTeam.goal);
            Assert.Equal(1, d.GetGoal(1));
            // Pid 8 is past the last player and is expected not to throw.
            d.UpdateEnegry(1, 40);
            d.UpdateEnegry(8, 40);
            Assert.Equal(40, d.GetInfo(1).Energy);
            d.UpdateUserInfo(new p_user_info { player_id = 3, name = "Bob" });
            // A player_id of −1 matches no player and is expected to be passed over without an
            // exception.
            d.UpdateUserInfo(new p_user_info { player_id = -1, name = "nobody" });
            Assert.Equal("Bob", d.GetPName(3));
        }

        [Fact]
        public void Positions_repeat_per_team_for_eight_and_ten_players_only()
        {
            // Positions repeat per team: four per team gives GK F M D, five gives GK F M M D, and
            // six players in all make GetPos throw exactly Exception.
            var eight = Data(8, 1);
            Assert.Equal(new[] { PlayerPos.GK, PlayerPos.F, PlayerPos.M, PlayerPos.D, PlayerPos.GK, PlayerPos.F, PlayerPos.M, PlayerPos.D },
                Enumerable.Range(0, 8).Select(eight.GetPos));
            var ten = Data(10, 1);
            Assert.Equal(new[] { PlayerPos.GK, PlayerPos.F, PlayerPos.M, PlayerPos.M, PlayerPos.D, PlayerPos.GK, PlayerPos.F, PlayerPos.M, PlayerPos.M, PlayerPos.D },
                Enumerable.Range(0, 10).Select(ten.GetPos));
            Assert.Equal((int)PlayerPos.D, ten.GetPosNum(9));
            Assert.Throws<Exception>(() => Data(6, 1).GetPos(0));
        }
    }

    /// <summary>
    /// A match played in-process through the client's own code, from GameModule.GoMatchAndConnect
    /// (scene "zuqiu", cameras, NetManager) to m_login_toc and the match screen, against a
    /// TcpListener that plays the match server: it answers M_LOGIN, pushes what a test sends and
    /// keeps every m_userinput_tos the client sends. One per test run: the match singletons keep
    /// their state, as in the game.
    /// </summary>
    public sealed class InProcessMatch : IDisposable
    {
        /// <summary>
        /// The user's pid and id in LoginToc; every other entry is an NPC.
        /// </summary>
        public const int UserPid = 1;
        public const ulong UserId = 500;
        /// <summary>
        /// Port 0 lets the system pick a free loopback port, which is read back after Start.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly string dataDir = PlayerProcess.NewDataDir();
        readonly string oldDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        readonly List<m_userinput_tos> inputs = new List<m_userinput_tos>();
        readonly TcpClient peer;
        readonly NetworkStream stream;
        /// <summary>
        /// A copy of the dispatcher's handlers, taken before this match's scene starts and written
        /// back in Dispose.
        /// </summary>
        readonly Dictionary<MatchEventKey, MatchEventDispatcher.CommonEvent> handlersBefore;

        public InProcessMatch()
        {
            // Points the persistent data path at a fresh directory for the fixture's life; Dispose
            // restores oldDataPath and deletes the directory.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
            handlersBefore = new Dictionary<MatchEventKey, MatchEventDispatcher.CommonEvent>(MatchEventDispatcher.Instance.m_dicEvents);
            Host.Reset();
            Program.StartScene();
            Singleton<PlayerSetting>.Instance.NewGuideId = 3; // a user past the guide

            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var module = Singleton<GameModule>.Instance;
            // GoMatchAndConnect gets a key and the listener's address, and the accept below
            // completes once the client connects there.
            module.login2Data = SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject>("{\"Key\":\"k\",\"Address\":\"127.0.0.1:" + port + "\"}");
            module.GoMatchAndConnect();
            var accept = listener.AcceptTcpClientAsync();
            // Frames keep running on this thread while it waits, and Pump fails the fixture after
            // 10 s without a connection.
            Pump(() => accept.IsCompleted);
            peer = accept.Result;
            stream = peer.GetStream();
            // Serve is started only once the stream exists, on a background thread.
            new Thread(Serve) { IsBackground = true }.Start();
            Pump(() => Singleton<UIManager>.Instance.GetMain<UIMatch>() != null);
        }

        static m_login_toc LoginToc()
        {
            // Eight players, with the user at pid 1. Each player is placed at x 500 + 300 × pid
            // and y 1500 for pids 0–3 or 3100 otherwise, so pid 3 starts at 1400, 1500.
            var toc = new m_login_toc { user_id = UserId, ball_pos = new p_vector3 { x = 1660, y = 15, z = 2310 }, sync_internal = 200, total_match_time = 300, count_down = 4 };
            for (int pid = 0; pid < 8; pid++)
                toc.user_list.Add(new p_user_info
                {
                    id = pid == UserPid ? UserId : 9000UL + (ulong)pid, player_id = pid, name = "P" + pid, is_npc = pid != UserPid, energy_max = 100,
                    player_pos = new p_position { x = 500 + 300 * pid, y = pid < 4 ? 1500 : 3100 },
                });
            return toc;
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    // A failed read, as when the link closes, leaves the loop through the catch
                    // below and ends the thread.
                    int no = NetworkTests.ReadFrame(stream, out byte[] body);
                    // Every M_LOGIN gets a fresh LoginToc. Input messages are stored under the
                    // lock that Inputs also takes, since the test thread reads them while this
                    // thread adds. Any other message is ignored.
                    if (no == (int)MessageType.M_LOGIN) Push(no, LoginToc());
                    else if (no == (int)press.ProtoIndexes.M_UserInput_Tos)
                        lock (inputs) inputs.Add(ProtoBuf.Serializer.Deserialize<m_userinput_tos>(new MemoryStream(body)));
                }
            }
            catch (Exception) { } // the link closed
        }

        /// <summary>Sends one message to the client as the match server would.</summary>
        public void Push(int msgNo, object msg)
        {
            var frame = NetworkTests.Frame(msgNo, msg);
            // Both the Serve thread (the login reply) and the test thread write here, so the lock
            // keeps their frames from interleaving.
            lock (stream) stream.Write(frame, 0, frame.Length);
        }

        /// <summary>The m_userinput_tos received so far.</summary>
        public List<m_userinput_tos> Inputs { get { lock (inputs) return inputs.ToList(); } }

        /// <summary>Runs frames until done, or fails after 10 s.</summary>
        public static void Pump(Func<bool> done)
        {
            // The deadline is wall-clock time, and the 2 ms sleep gives the socket and the Serve
            // thread time between frames.
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Host.Frame();
                Thread.Sleep(2);
            }
        }

        /// <summary>Runs n frames, then waits until no more input arrives.</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) Host.Frame();
            // Polls every 100 ms until two counts in a row match: counts 5, 9, 9 stop at the third
            // read, after two sleeps.
            for (int last = -1, now; (now = Inputs.Count) != last; last = now) Thread.Sleep(100);
        }

        public void Dispose()
        {
            // QuitMatch's exceptions are swallowed, so the socket, listener, host, handlers and
            // environment are still put back.
            try { MatchManager.Instance.QuitMatch(); } catch (Exception) { }
            peer?.Close();
            listener.Stop();
            Host.Reset();
            // The match screen's handlers go with it, as they would with a new dispatcher.
            foreach (var kv in handlersBefore) MatchEventDispatcher.Instance.m_dicEvents[kv.Key] = kv.Value;
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", oldDataPath);
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// One InProcessMatch is shared by every class in this collection, and the collection does not
    /// run alongside others, because the fixture changes environment variables and singletons.
    /// </summary>
    [CollectionDefinition("MatchEngine", DisableParallelization = true)]
    public class MatchEngineCollection : ICollectionFixture<InProcessMatch>
    {
    }

    /// <summary>
    /// The rules the match rests on, in the in-process match: the trigger-to-event mapping through
    /// GameModule's registered handler, the input messages MatchPlayer sends, and the movement
    /// buffer with its ping catch-up in MatchPlayer.UpdateEvent and Ball.StepEvent.
    /// </summary>
    [Collection("MatchEngine")]
    public class MatchRuleTests
    {
        readonly InProcessMatch match;
        public MatchRuleTests(InProcessMatch match) { this.match = match; }

        static MatchData Data => Singleton<MatchData>.Instance;
        /// <summary>
        /// Looks up a named object in the match screen's UIRefrence table.
        /// </summary>
        static GameObject Ui(string name) => Singleton<UIManager>.Instance.GetMain<UIMatch>().GetComponent<UIRefrence>().GetRefrence<GameObject>(name);
        /// <summary>
        /// For buttons 1 to 3, reads the child's label text when child is "Label", and otherwise
        /// its UISprite's sprite name.
        /// </summary>
        static string[] Buttons(string child) => new[] { 1, 2, 3 }.Select(i => Ui("Button_Button" + i).transform.Find(child)).Select(t => child == "Label" ? t.GetComponent<UILabel>().text : t.GetComponent<UISprite>().spriteName).ToArray();

        void Trigger(int eventId, int pid) => match.Push((int)MessageType.M_TRIGGER, new m_triggering_event_toc { event_id = eventId, start_id = pid });

        void Hold(int pid)
        {
            // Trigger id 1 moves the ball to pid; pumping until CurrentHolder matches makes the
            // change visible before anything is asserted.
            Trigger(1, pid);
            InProcessMatch.Pump(() => Data.CurrentHolder == pid);
        }

        [Fact]
        public void Trigger_ids_map_to_match_events_and_a_new_holder_resets_the_buttons_and_the_sector()
        {
            // Pid 5 is away while the user is home, so the buttons show the defending set and the
            // sector marks player 5. Pid 2 is a home teammate, and its hold removes the sector.
            Hold(5);
            Assert.Equal(new[] { "抢断", "铲球", "冲刺" }, Buttons("Label"));
            Assert.Equal(new[] { "ic_4", "ic_3", "ic_6" }, Buttons("Button"));
            var sector = Host.FindActive("PlayerSector(Clone)");
            Assert.Equal(5, sector.GetComponent<PlayerSector>().PlayerID);
            Hold(2);
            Assert.Equal(new[] { "射门", "要球", "冲刺" }, Buttons("Label"));
            Assert.Null(Host.FindActive("PlayerSector(Clone)"));

            var seen = new List<(MatchEventKey, int)>();
            var keys = new[] { MatchEventKey.OwnerChange, MatchEventKey.Pass, MatchEventKey.Shoot, MatchEventKey.SlidingTackle, MatchEventKey.Dash, MatchEventKey.SkillDribble, MatchEventKey.ShortOfEnergy };
            // Each handler records its key together with val0, which carries the trigger's pid.
            var handlers = keys.Select(k => (k, (MatchEventDispatcher.CommonEvent)(d => seen.Add((k, d.val0))))).ToList();
            foreach (var (k, h) in handlers) MatchEventDispatcher.Instance.AttachEvent(k, h);
            try
            {
                // Ids 2 to 9 go to pids 1 to 8. Per the expected list, ids 5 and 9 raise none of
                // the watched keys.
                for (int id = 2; id <= 9; id++) Trigger(id, id - 1);
                // Pumping until the user holds also lets the earlier triggers be handled, as the
                // check on seen requires. The handlers are detached in finally so the shared
                // dispatcher does not keep them.
                Hold(InProcessMatch.UserPid);
            }
            finally { foreach (var (k, h) in handlers) MatchEventDispatcher.Instance.DetachEvent(k, h); }
            Assert.Equal(new[] { (MatchEventKey.Pass, 1), (MatchEventKey.SlidingTackle, 2), (MatchEventKey.Shoot, 3), (MatchEventKey.Dash, 5),
                (MatchEventKey.SkillDribble, 6), (MatchEventKey.ShortOfEnergy, 7), (MatchEventKey.OwnerChange, InProcessMatch.UserPid) }, seen);
            // With the user holding, the buttons switch to the attacking set.
            Assert.Equal(new[] { "射门", "传球", "过人" }, Buttons("Label"));
            Assert.Equal(new[] { "ic_1", "ic_2", "ic_7" }, Buttons("Button"));
            // The dash's streaks follow the dashing player; the dribble leaves dust (both pooled).
            var pool = MatchPool.Instance.transform.Find("PoolContainer");
            Assert.Equal(MatchPlayerManager.instance.GetPlayer(5).transform, pool.Find("ftboll_speed(Clone)").GetComponent<FollowUtil>().Target);
            Assert.NotNull(pool.Find("ftboll_smoke2(Clone)"));
        }

        [Fact]
        public void Eval_ai_join_leave_and_an_animation_show_on_the_screen_and_the_players()
        {
            match.Push((int)MessageType.M_EVALUATION, new m_evaluation_event_toc { player_id = 1, event_result = 2 });
            InProcessMatch.Pump(() => Ui("GameObj_ActTip").activeSelf);
            Assert.Equal("text_2", Ui("Sprite_ActTip").GetComponent<UISprite>().spriteName);

            match.Push((int)MessageType.M_AI_MANAGED, new m_aimanaged_toc { yes = true });
            InProcessMatch.Pump(() => Ui("GameObj_AITip").activeSelf);
            // Pumped separately, so the label's text need not be set in the same frame the tip is
            // shown.
            InProcessMatch.Pump(() => Ui("Label_AITip").GetComponent<UILabel>().text.StartsWith("自动托管中"));
            match.Push((int)MessageType.M_AI_MANAGED, new m_aimanaged_toc { yes = false });
            InProcessMatch.Pump(() => !Ui("GameObj_AITip").activeSelf);

            string Msg() => Ui("Label_MatchMsg").GetComponent<UILabel>().text;
            // In an eight-player match pid 2 is M (GK F M D per team), which is what the position
            // label shows.
            match.Push((int)MessageType.M_ADD_USER, new m_adduser_toc { user_info = new p_user_info { id = 70, player_id = 2, name = "Bob" } });
            InProcessMatch.Pump(() => Msg() == "Bob加入了队伍");
            Assert.True(Ui("GameObj_Tips").activeSelf);
            Assert.Equal("中场", Ui("Label_Pos").GetComponent<UILabel>().text);
            var p2 = MatchPlayerManager.instance.GetPlayer(2);
            Assert.Equal("Bob", p2.Name);
            // The removal turns player 2 into an AI with the message's id 9002. The leave message
            // still uses the name Bob rather than the message's "x".
            match.Push((int)MessageType.M_REMOVE_USER, new m_removeuser_toc { user_info = new p_user_info { id = 9002, player_id = 2, name = "x", is_npc = true } });
            InProcessMatch.Pump(() => Msg() == "Bob离开了队伍");
            Assert.True(p2.IsAI);
            Assert.Equal(9002UL, p2.ID);

            // An animation plays with the sync that reaches its time: a shoot (1010) raises dust.
            var anim = new m_entity_anim_event_toc { timestamp = 90000 };
            anim.anim_event_list.Add(new p_animation_event { player_id = 2, anim_id = 1010 });
            match.Push((int)MessageType.M_PLAY_ANI, anim);
            var sync = new m_entity_synchronization_event_toc { timestamp = 90000 };
            // At(3 + pid) puts each player at x 3 + pid, z 10, under the same 90000 timestamp as
            // the animation.
            for (int pid = 0; pid < 8; pid++) sync.movement_event_list.Add(At(3 + pid));
            match.Push((int)MessageType.M_SYNCHRONIZE_STATE, sync);
            var started = new List<(int, int)>();
            MatchEventDispatcher.CommonEvent onAnim = d => started.Add((d.val0, d.val1));
            // Attached after the pushes but before pumping, so the handler sees the change while
            // the frames run.
            MatchEventDispatcher.Instance.AttachEvent(MatchEventKey.AnimationChange, onAnim);
            try { InProcessMatch.Pump(() => p2.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("1010")); }
            finally { MatchEventDispatcher.Instance.DetachEvent(MatchEventKey.AnimationChange, onAnim); }
            Assert.Contains((2, 1010), started);
            Assert.Equal(90000, MatchTimer.instance.RealTime);
            Assert.NotNull(Host.FindActive("ftboll_smoke2(Clone)"));
        }

        [Fact]
        public void Buttons_keys_and_the_held_joystick_are_sent_as_user_input_with_the_direction_sampled_every_20th_second()
        {
            Hold(InProcessMatch.UserPid); // the shoot and pass buttons can be held
            match.Frames(600); // the direction sampler catches up with game time spent elsewhere
            var stick = Ui("GameObj_JoyStickFix");
            UICamera.Press(stick, true);
            UICamera.Drag(stick, new Vector2(0, 50));
            Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Vertical"), 3);
            match.Frames(1);
            // Counting starts one frame after the drag, so held covers only the inputs from the
            // next 60 frames.
            int from = match.Inputs.Count;
            match.Frames(60);
            var held = match.Inputs.Skip(from).ToList();
            UICamera.Press(stick, false);
            match.Frames(3);
            // 60 frames of 1/30 s: a direction sample every 0.05 s of game time.
            Assert.InRange(held.Count, 39, 41);
            // Key 0 marks a direction-only input.
            Assert.All(held, i => Assert.Equal(0, i.key));
            // Up the screen is away from the match camera, along the ground: +z for the home side.
            Assert.All(held, i => Assert.True(Math.Abs(i.direction.x) < 0.01f && i.direction.y > 0.3f && i.direction.y <= 0.5f, i.direction.x + "," + i.direction.y));
            // After release, the last direction sent has y 0.
            Assert.Equal(0f, match.Inputs.Last().direction.y);

            // Each press and release of a button, or of its key (K, J, Space), is sent as it happens.
            from = match.Inputs.Count;
            var b1 = Ui("Button_Button1");
            UICamera.Press(b1, true);
            match.Frames(3);
            UICamera.Press(b1, false);
            // J comes from a KeyDown and a KeyUp, and Space from a single KeyPress, yet each
            // yields a DOWN and an UP.
            Host.KeyDown(KeyCode.J);
            match.Frames(3);
            Host.KeyUp(KeyCode.J);
            Host.KeyPress(KeyCode.Space);
            match.Frames(3);
            // Filtering out key 0 drops the direction samples, leaving button 1 as key 2, J as key
            // 3 and Space as key 4.
            var keyed = match.Inputs.Skip(from).Where(i => i.key != 0).Select(i => (i.key, i.key_state)).ToArray();
            Assert.Equal(new[] { (2, KeyState.DOWN), (2, KeyState.UP), (3, KeyState.DOWN), (3, KeyState.UP), (4, KeyState.DOWN), (4, KeyState.UP) }, keyed);
        }

        [Fact]
        public void An_attacker_is_offside_only_over_a_unit_past_the_last_defender_whichever_way_he_attacks()
        {
            // The away side (attacking toward low z) holds; home's last outfielder (3) is at z 5.
            Hold(6);
            // Home is pids 0–3 and away is 4–7. Positions are sent times 100, so 5.5 becomes 550.
            // Pid 0 is the keeper at z 1, behind the last outfielder.
            float[] z = { 1, 10, 12, 5, 44, 5.5f, 30, 3 };
            var sync = new m_entity_synchronization_event_toc { timestamp = MatchTimer.instance.RealTime + 200 };
            for (int pid = 0; pid < 8; pid++) sync.movement_event_list.Add(new p_movement_event { pos_x = 1600, pox_z = (int)(z[pid] * 100) });
            sync.ball_movement_event.pos = new p_vector3 { x = 1600, y = 15, z = 3000 };
            match.Push((int)MessageType.M_SYNCHRONIZE_STATE, sync);
            var players = MatchPlayerManager.instance.Players;
            InProcessMatch.Pump(() => players.All(p => Mathf.Abs(p.transform.position.z - z[p.PlayerID]) < 0.01f));
            // Two more frames run before the offside markers are read.
            match.Frames(2);
            Assert.True(Ui("Sprite_IsOffSide3").activeSelf); // 7, 2 past him (marker 7 % 4)
            Assert.False(Ui("Sprite_IsOffSide1").activeSelf); // 5, half a unit short of him
        }

        /// <summary>
        /// Positions are sent times 100: At(10) is pos_x 1000 with z 10 and vel_x 100.
        /// </summary>
        static p_movement_event At(float x) => new p_movement_event { pos_x = (int)(x * 100), pox_z = 1000, vel_x = 100 };

        [Fact]
        public void Player_catches_up_on_buffered_syncs_by_half_the_excess_over_the_ping_and_drops_a_backlog_over_50()
        {
            var timer = MatchTimer.instance;
            var p = MatchPlayerManager.instance.GetPlayer(2);
            MatchManager.Instance.SwitchStatus(MatchStatus.OutMatch); // the frames no longer drive the players
            try
            {
                GameData.Instance.ServerPing = 1000; // counts as 400 ms: 2 samples of 200 ms kept back
                p.Reset();
                // X animates the player to time t and returns its x. Step advances the timer the
                // given number of ticks, then feeds the player once at the new game time.
                float X(float t) { p.UpdateAnimation(t, 0); return p.transform.position.x; }
                void Step(int ticks) { for (int i = 0; i < ticks; i++) timer.UpdateTime(); p.UpdateEvent(timer.GameTime, 0); }

                // The first sample after a reset ignores the ping and lasts one interval.
                p.SetMovementEvent(new MovementEvent(At(10), 1000));
                Step(1);
                float t0 = timer.LastGameTime;
                Assert.Equal(10f, X(t0 + 0.2f), 3);

                // 8 queued, 2 kept for the ping: half the 6 over (3) are taken, the last one used,
                // over the time between its stamp and the last one's.
                for (int k = 1; k <= 8; k++) p.SetMovementEvent(new MovementEvent(At(10 + k), 1000 + 200 * k));
                Step(6);
                float t1 = timer.LastGameTime;
                // Sample 3 (x 13, stamp 1600) is reached over 1600 − 1000 = 600 ms starting from x
                // 10. Halfway, at 0.3 s, gives 11.5, and from 0.6 s on it holds at 13.
                Assert.Equal(11.5f, X(t1 + 0.3f), 3);
                Assert.Equal(13f, X(t1 + 1f), 3);
                // Still behind, so the next is taken at 80% of the 0.6 s: not at 0.45 s, at 0.48 s.
                Step(13);
                Assert.Equal(13f, X(timer.GameTime + 1), 3);
                Step(2);
                Assert.Equal(15f, X(timer.GameTime + 1), 3); // half of 3 over, rounded: 2
                // Samples 6 to 8 (x 16 to 18) remain, one over the two kept back, so one is taken:
                // x 16.
                Step(12);
                Assert.Equal(16f, X(timer.GameTime + 1), 3);

                // A backlog over 50 samples is dropped; the next sample counts as the first.
                for (int k = 0; k < 51; k++) p.SetMovementEvent(new MovementEvent(At(40), 5000 + 200 * k));
                // All 51 samples are dropped, so x stays at 16 no matter how many ticks pass.
                Step(30);
                Assert.Equal(16f, X(timer.GameTime + 1), 3);
                for (int k = 0; k < 4; k++) p.SetMovementEvent(new MovementEvent(At(20 + k), 20000 + 200 * k));
                Step(1);
                float t2 = timer.LastGameTime;
                Assert.Equal(18.5f, X(t2 + 0.2f), 3); // ping 0: half of the 4, the 2nd, over 2 intervals
                // From 16 to the second sample's 21 over 0.4 s, halfway at 0.2 s is 16 + 5 / 2 =
                // 18.5.
                Assert.Equal(21f, X(t2 + 0.4f), 3);
            }
            finally
            {
                // Ping, the player and the Playing status are put back because the fixture's
                // singletons carry over to the next test.
                GameData.Instance.ServerPing = 0;
                p.Reset();
                MatchManager.Instance.SwitchStatus(MatchStatus.Playing);
            }
        }

        static BallMovementEvent BallAt(float x, int ts) => new BallMovementEvent(new p_ball_movement_event { pos = new p_vector3 { x = (int)(x * 100), y = 0, z = 2000 } }, ts);

        [Fact]
        public void Ball_catches_up_on_buffered_syncs_the_same_way_and_stays_on_the_ground()
        {
            var timer = MatchTimer.instance;
            var ball = Ball.instance;
            MatchManager.Instance.SwitchStatus(MatchStatus.OutMatch);
            try
            {
                GameData.Instance.ServerPing = 200; // 1 sample kept
                // Even when reset to y 3, the ball sits at defaultRadius.
                ball.Reset(new Vector3(0, 3, 20));
                Assert.Equal(Ball.defaultRadius, ball.transform.position.y, 3);
                float X(float t) { ball.Step(t, 0); return ball.transform.position.x; }
                void Step(int ticks) { for (int i = 0; i < ticks; i++) timer.UpdateTime(); ball.StepEvent(timer.GameTime, 0); }

                ball.SetMovementEvent(BallAt(4, 1000));
                Step(1);
                // From x 0, the first sample at 4 takes one 0.2 s interval: 2 at 0.1 s, and 4 by
                // 0.3 s.
                Assert.Equal(2f, X(timer.LastGameTime + 0.1f), 3);
                Assert.Equal(4f, X(timer.LastGameTime + 0.3f), 3);
                Assert.Equal(Ball.defaultRadius, ball.transform.position.y, 3);

                // Samples x 5 to 9 arrive at stamps 1200 to 2000; with one kept back for the 200
                // ms ping, 4 are over.
                for (int k = 1; k <= 5; k++) ball.SetMovementEvent(BallAt(4 + k, 1000 + 200 * k));
                Step(6);
                float t1 = timer.LastGameTime;
                Assert.Equal(5f, X(t1 + 0.2f), 3); // half of the 4 over: the 2nd, over 0.4 s
                // From x 4 to the second sample's 6 over 0.4 s: 5 at 0.2 s, and 6 once past 0.4 s.
                Assert.Equal(6f, X(t1 + 0.5f), 3);
                Step(9); // 0.3 s: before 80% of 0.4 s
                Assert.Equal(6f, X(timer.GameTime + 1), 3);
                // This tick passes 80% of 0.4 s (0.32 s). Of samples x 7 to 9, 2 are over the one
                // kept, so half of that, one, is taken: x 7.
                Step(1);
                Assert.Equal(7f, X(timer.GameTime + 1), 3);
            }
            finally
            {
                GameData.Instance.ServerPing = 0;
                ball.Reset(ball.transform.position);
                MatchManager.Instance.SwitchStatus(MatchStatus.Playing);
            }
        }
    }

    /// <summary>
    /// Start game through the player and the server stand-in: the match screen, and a held joystick
    /// drag that the server turns into a move that the next syncs show.
    /// </summary>
    [Collection("server")]
    public class MatchJobTests
    {
        /// <summary>
        /// Runs the job in a match of u100001 ("Tester", a returning user, so no new-player guide
        /// pauses it; role level 1 with 580 of 600 exp), entered by the login screen's start game.
        /// </summary>
        internal static void InMatch(Action<PlayerProcess, ServerProcess> job)
        {
            // One directory holds the server's accounts and the other the player's prefs; both are
            // deleted afterwards, ignoring IOException.
            string data = PlayerProcess.NewDataDir(), prefs = PlayerProcess.NewDataDir();
            try
            {
                File.WriteAllText(Path.Combine(data, "accounts.json"),
                    "[{\"Name\":\"u100001\",\"Password\":\"pw\",\"Id\":100001,\"Roles\":[{\"RoleId\":1000011,\"Pos\":1,\"Level\":1,\"Exp\":580}]}]");
                // The saved account and password match the server's, so the first login uses this
                // existing account.
                File.WriteAllText(Path.Combine(prefs, "PlayerPrefs.json"), "{\"Strings\":{\"Account\":\"u100001\",\"pdw\":\"pw\",\"NickName\":\"Tester\"}}");
                using var server = new ServerProcess(data);
                using var p = new PlayerProcess(prefs);
                // Start game is clicked right after the main-game line, without closing the notice
                // first.
                p.WaitFor("^进入主游戏$");
                p.Send("click Button_StartGame");
                p.WaitFor("^onLoginToc$");
                job(p, server);
                Assert.Equal(0, p.Stop());
            }
            finally
            {
                foreach (var dir in new[] { data, prefs })
                    try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void Start_game_enters_the_match_and_a_held_joystick_drag_moves_the_users_player()
        {
            InMatch((p, server) =>
            {
                var s = p.Screen();
                // The screen is read during the 4 s count-down, so it shows 3, 2 or 1.
                Assert.Contains(s.Value("GameObj_MatchStart/GameObj_CountDown"), new[] { "3", "2", "1" });
                Assert.Equal("上半场", s.Value("GameObj_Top/Label_T"));
                // Map sprites are field_1 for pids 0–3 and field_2 for 4–7.
                Assert.Equal(Enumerable.Repeat("field_1", 4).Concat(Enumerable.Repeat("field_2", 4)), Enumerable.Range(0, 8).Select(i => s.Value("Sprite_p" + i)));
                Assert.Equal("Tester", s.Value("PlayerItem1/Label_Name"));
                Assert.Equal(8, s.Items.Count(it => it.Path.EndsWith("/Label_Name")));

                // The count-down (4 s) holds everyone; then the clock runs.
                p.Send("wait 4.3");
                // The commands run in order, so the where replies come back as the WaitFor calls
                // below expect: map, then body, before the drag, and again after it.
                p.Send("where Sprite_p1");
                p.Send("where MatchUpdater/Player1(Clone)");
                p.Send("press GameObj_JoyStickFix");
                p.Send("drag GameObj_JoyStickFix 100 0");
                p.Send("wait 1");
                p.Send("release GameObj_JoyStickFix");
                p.Send("wait 0.5");
                p.Send("where Sprite_p1");
                p.Send("where MatchUpdater/Player1(Clone)");
                p.Send("press Button_Button1");
                p.Send("wait 0.2");
                p.Send("release Button_Button1");
                // A where reply is "at", the path, a tab, then x,y,z parsed with the invariant
                // culture.
                float[] At(string line) => line.Split('\t')[1].Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                var map0 = At(p.WaitFor("^at .*/Sprite_p1\t"));
                var body0 = At(p.WaitFor("^at MatchUpdater/Player1"));
                var map1 = At(p.WaitFor("^at .*/Sprite_p1\t"));
                var body1 = At(p.WaitFor("^at MatchUpdater/Player1"));
                // About 1 s (more if the frames run late) at 5 m/s to the right (+x for the home
                // side); the map follows.
                Assert.InRange(body1[0] - body0[0], 3f, 12f);
                // The body's z is unchanged to one decimal, since the drag was along x only.
                Assert.Equal(body0[2], body1[2], 1);
                Assert.True(map1[0] > map0[0] + 10, map0[0] + " -> " + map1[0]);
                Assert.NotEqual("00:00", p.Screen().Value("GameObj_Top/Label_Time"));
                // Button 1 reaches the server as key 2, DOWN then UP, the same mapping as in the
                // in-process test.
                server.WaitFor("<- M_UserInput_Tos key 2 DOWN");
                server.WaitFor("<- M_UserInput_Tos key 2 UP");
            });
        }
    }
}
