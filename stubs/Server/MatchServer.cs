// The game server stand-in, not the real game server. This file: the TCP match server (M_LOGIN,
// the sync stream, M_PING, input, M_PAUSE_GAME, M_FINISH_CUT) and the console commands that push
// what a real match would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using message;

namespace ServerStandIn
{
    class MatchServer
    {
        /// <summary>m_login_toc.reason for a key that is no account's current match key.</summary>
        public const int BadKey = 1;

        readonly AccountStore accounts;
        readonly List<Link> links = new List<Link>();
        readonly List<Match> matches = new List<Match>();
        TcpListener listener;

        public MatchServer(AccountStore accounts)
        {
            this.accounts = accounts;
            new Thread(Ticks) { IsBackground = true }.Start();
        }

        public void Up()
        {
            listener = Link.Listen("match", Settings.MatchPort, links, Serve);
        }

        /// <summary>Closes every match link and stops listening.</summary>
        public int Stop()
        {
            Link[] all;
            lock (links)
            {
                listener?.Stop();
                listener = null;
                all = links.ToArray();
                links.Clear();
                matches.Clear();
            }
            foreach (var l in all) l.Close();
            return all.Length;
        }

        Match[] Matches()
        {
            lock (links) return matches.ToArray();
        }

        void Serve(Link link)
        {
            Match match = null;
            try
            {
                while (Wire.Read(link.Stream, out int cmd, out byte[] body))
                {
                    string name = Wire.Name(cmd);
                    switch (cmd)
                    {
                        case (int)MessageType.M_LOGIN:
                        {
                            var tos = Wire.Parse<m_login_tos>(body);
                            Account acc = accounts.ByMatchKey(tos.key);
                            Program.Log(link.Tag + " <- M_LOGIN name=" + tos.name + " mode=" + tos.game_mode + (acc == null ? " unknown key" : " account " + acc.Name));
                            if (acc == null)
                            {
                                link.Send(cmd, new m_login_toc { reason = BadKey });
                                break;
                            }
                            var m = new Match(link, acc, tos.name, tos.game_mode);
                            link.Send(cmd, m.LoginToc());
                            lock (links)
                            {
                                if (match != null) matches.Remove(match);
                                if (!link.Closed) matches.Add(m);
                            }
                            match = m;
                            break;
                        }
                        case (int)MessageType.M_PING:
                        {
                            var tos = Wire.Parse<m_server_ping_tos>(body);
                            link.Send(cmd, new m_server_ping_toc { server_ping = tos.server_ping }, true);
                            break;
                        }
                        case (int)press.ProtoIndexes.M_UserInput_Tos:
                        {
                            var tos = Wire.Parse<m_userinput_tos>(body);
                            if (tos.key != 0)
                                Program.Log(string.Format("{0} <- {1} key {2} {3} dir {4:0.00},{5:0.00}", link.Tag, name, tos.key, tos.key_state,
                                    tos.direction?.x ?? 0, tos.direction?.y ?? 0));
                            match?.Input(tos);
                            break;
                        }
                        case (int)MessageType.M_PAUSE_GAME:
                        {
                            var tos = Wire.Parse<m_pause_game_tos>(body);
                            Program.Log(link.Tag + " <- M_PAUSE_GAME yes=" + tos.yes);
                            match?.Pause(tos.yes);
                            link.Send(cmd, new m_aimanaged_toc { yes = tos.yes });
                            break;
                        }
                        case (int)MessageType.M_FINISH_CUT:
                        {
                            var tos = Wire.Parse<m_finish_cutscenes_tos>(body);
                            Program.Log(link.Tag + " <- M_FINISH_CUT type=" + tos.type);
                            match?.CutFinished();
                            link.Send(cmd, new m_finish_cutscenes_toc());
                            break;
                        }
                        default:
                            Program.Log(link.Tag + " <- " + name + " (ignored)");
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                if (!link.Closed) Program.Log(link.Tag + " error " + e.Message);
            }
            if (match != null) lock (links) matches.Remove(match);
        }

        /// <summary>Every sync interval: step each match and send M_SYNCHRONIZE_STATE.</summary>
        void Ticks()
        {
            var clock = Stopwatch.StartNew();
            long next = Settings.SyncInterval, last = 0;
            while (true)
            {
                long wait = next - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
                long now = clock.ElapsedMilliseconds;
                float dt = (now - last) / 1000f;
                last = now;
                next = Math.Max(next + Settings.SyncInterval, now + 1);
                foreach (Match m in Matches())
                {
                    m_triggering_event_toc push = m.Step(dt);
                    m.Link.Send((int)MessageType.M_SYNCHRONIZE_STATE, m.Sync(), true);
                    if (push != null) m.Link.Send((int)MessageType.M_TRIGGER, push);
                }
            }
        }

        static int Int(string[] w, int i)
        {
            if (i >= w.Length || !int.TryParse(w[i], out int v)) throw new ArgumentException("missing number, see the usage");
            return v;
        }

        /// <summary>The match console commands; each applies to every logged-in match.</summary>
        public string Command(string[] w, string line)
        {
            switch (w[0])
            {
                case "stop": return "ok stop, " + Stop() + " link(s) closed, not listening";
                case "status":
                    return "ok status: " + (Matches().Length == 0 ? "no match" : string.Join("; ", Matches().Select(m => m.Link.Tag + " " + m.Acc.Name + " " + m.Status())));
            }
            Match[] all = Matches();
            if (all.Length == 0) return "error no match";
            string usage = null;
            foreach (Match m in all)
            {
                Func<int, int> pid = i =>
                {
                    int v = Int(w, i);
                    if (!m.Valid(v)) throw new ArgumentException("player " + v + " is not 0.." + (m.N - 1));
                    return v;
                };
                int code;
                object msg;
                switch (w[0])
                {
                    case "goal":
                        int team = Int(w, 2);
                        if (team != 0 && team != 1) throw new ArgumentException("team is 0 (home) or 1 (away)");
                        code = (int)MessageType.M_CUT; msg = m.Goal(pid(1), team, w.Length > 3 ? pid(3) : -1); break;
                    case "half": code = (int)MessageType.M_MID_PLAYER; msg = m.Half(); break;
                    case "end": code = (int)MessageType.M_MATCH_END; msg = m.End(accounts); break;
                    case "kick": code = (int)MessageType.M_KICK_OUT; msg = new m_kicked_out_toc(); break;
                    case "broadcast":
                        code = (int)MessageType.M_BROADCAST; msg = new m_system_broadcast_toc { content = Program.Rest(line, w, 1) }; break;
                    case "trigger": code = (int)MessageType.M_TRIGGER; msg = m.Trigger(Int(w, 1), pid(2)); break;
                    case "eval":
                        code = (int)MessageType.M_EVALUATION; msg = new m_evaluation_event_toc { player_id = pid(1), event_result = Int(w, 2) }; break;
                    case "anim":
                    {
                        var toc = new m_entity_anim_event_toc { timestamp = m.ClockMs };
                        toc.anim_event_list.Add(new p_animation_event { player_id = pid(1), anim_id = Int(w, 2) });
                        code = (int)MessageType.M_PLAY_ANI; msg = toc; break;
                    }
                    case "ai":
                        if (w.Length < 2 || (w[1] != "on" && w[1] != "off")) throw new ArgumentException("ai on|off");
                        code = (int)MessageType.M_AI_MANAGED; msg = new m_aimanaged_toc { yes = w[1] == "on" }; break;
                    case "join":
                    case "leave":
                    {
                        int p = pid(1);
                        if (p == Match.UserPid) throw new ArgumentException("player " + p + " is the user's own");
                        string name = w[0] == "leave" ? null : Program.Rest(line, w, 2);
                        if (name == "") throw new ArgumentException("join PLAYER NAME");
                        p_user_info info = m.SetHuman(p, name);
                        if (name != null) { code = (int)MessageType.M_ADD_USER; msg = new m_adduser_toc { user_info = info }; }
                        else { code = (int)MessageType.M_REMOVE_USER; msg = new m_removeuser_toc { user_info = info }; }
                        break;
                    }
                    default:
                        usage = "error unknown command; commands: goal PLAYER TEAM [ASSIST], half, end, kick, broadcast TEXT, trigger EVENT PLAYER, " +
                            "eval PLAYER RESULT, anim PLAYER ID, ai on|off, join PLAYER NAME, leave PLAYER, stop, status, " +
                            "serverlist refuse REASON|ok, gw drop|mute on|mute off|badkey on|badkey off|down|up, quit";
                        code = 0; msg = null; break;
                }
                if (usage != null) return usage;
                m.Link.Send(code, msg);
            }
            return "ok " + string.Join(" ", w) + (all.Length > 1 ? " (" + all.Length + " matches)" : "");
        }
    }
}
