// The game server stand-in, not the real game server. This file: one plain match — the user and
// NPCs on their places, the user's player moved by its input, the others drifting, the ball with
// its holder, the clock, and the messages a real match would push.
using System;
using message;

namespace ServerStandIn
{
    class Player
    {
        public p_user_info Info;
        public ulong NpcId;
        public string NpcName;
        public float X, Z, HomeX, HomeZ, Vx, Vz, Angle, Energy;
        public int Assists, Steals, Intercepts;
    }

    class Match
    {
        /// <summary>The user plays the home forward (MatchData: ids below N/2 are home; 0 GK, 1 F, ...).</summary>
        public const int UserPid = 1;

        // Away places by slot (MatchData.GetPos: GK F M D for 8 players, GK F M M D for 10); the
        // home side, which attacks +z as the client's cameras, arrows and offside rule have it, is
        // the same turned about the centre spot.
        static readonly float[,] Places8 = { { 16.6f, 44.2f }, { 16.6f, 25.5f }, { 10.0f, 31.0f }, { 23.0f, 37.0f } };
        static readonly float[,] Places10 = { { 16.6f, 44.2f }, { 16.6f, 25.5f }, { 9.0f, 31.0f }, { 24.2f, 31.0f }, { 16.6f, 38.0f } };
        const float CentreX = Settings.FieldX / 2, CentreZ = Settings.FieldZ / 2;

        public readonly Link Link;
        public readonly Account Acc;
        public readonly int N;
        public readonly Player[] P;
        readonly object lk = new object();
        double clockMs, freezeLeft;
        bool paused, inCut, ended;
        int holder = -1;
        float bx = CentreX, bz = CentreZ, bvx, bvz;
        float dirX, dirZ;
        bool dash, shortSent;
        int lastPassBy = -1;

        public Match(Link link, Account acc, string name, GameMode mode)
        {
            Link = link;
            Acc = acc;
            N = mode == GameMode.Free4v4 ? 10 : 8;
            P = new Player[N];
            float[,] places = N == 10 ? Places10 : Places8;
            for (int pid = 0; pid < N; pid++)
            {
                int slot = pid % (N / 2);
                float x = places[slot, 0], z = places[slot, 1];
                if (pid < N / 2) { x = Settings.FieldX - x; z = Settings.FieldZ - z; }
                var p = new Player { HomeX = x, HomeZ = z, X = x, Z = z, Energy = Settings.EnergyMax, NpcId = 10001 + (ulong)pid };
                p.NpcName = "NPC" + p.NpcId;
                bool user = pid == UserPid;
                p.Info = new p_user_info
                {
                    id = user ? acc.Id : p.NpcId,
                    player_id = pid,
                    name = user ? (string.IsNullOrEmpty(name) ? acc.Name : name) : p.NpcName,
                    is_npc = !user,
                    energy_max = Settings.EnergyMax,
                };
                p.Angle = (float)Math.Atan2(CentreX - x, CentreZ - z);
                P[pid] = p;
            }
            freezeLeft = Settings.StartCountDown;
        }

        public static int Fix(float v) { return (int)Math.Round(v * 100); }
        public int Team(int pid) { return pid < N / 2 ? 0 : 1; }
        public bool Valid(int pid) { return pid >= 0 && pid < N; }
        public int ClockMs { get { lock (lk) return (int)clockMs; } }

        public string Status()
        {
            lock (lk)
            {
                Player u = P[UserPid];
                return string.Format("clock {0:0.0}s{1}{2}{3}{4} user {5:0.00},{6:0.00} energy {7:0} holder {8}", clockMs / 1000,
                    paused ? " paused" : "", inCut ? " cut" : "", ended ? " ended" : "", freezeLeft > 0 ? " count-down" : "",
                    u.X, u.Z, u.Energy, holder);
            }
        }

        public m_login_toc LoginToc()
        {
            var toc = new m_login_toc
            {
                reason = 0,
                user_id = Acc.Id,
                ball_pos = new p_vector3 { x = Fix(bx), y = Fix(Settings.BallRadius), z = Fix(bz) },
                sync_internal = Settings.SyncInterval,
                total_match_time = Settings.MatchSeconds,
                cur_game_time = ClockMs,
                count_down = Settings.StartCountDown,
                state = 0,
                hide_ai_icon = false,
            };
            for (int pid = 0; pid < N; pid++) toc.user_list.Add(Info(pid));
            return toc;
        }

        /// <summary>A copy of a player's p_user_info at its current place.</summary>
        public p_user_info Info(int pid)
        {
            lock (lk)
            {
                p_user_info i = P[pid].Info;
                return new p_user_info
                {
                    id = i.id, player_id = pid, name = i.name, is_npc = i.is_npc, goals = i.goals, energy_max = i.energy_max,
                    player_pos = new p_position { x = Fix(P[pid].X), y = Fix(P[pid].Z) },
                };
            }
        }

        /// <summary>m_userinput_tos: direction x/y = world x/z; key 4 (Action3, the dash) held or released.</summary>
        public void Input(m_userinput_tos tos)
        {
            lock (lk)
            {
                if (tos.direction != null) { dirX = tos.direction.x; dirZ = tos.direction.y; }
                if (tos.key == 4) dash = tos.key_state == KeyState.DOWN;
            }
        }

        /// <summary>Moves everything by dt seconds of real time; returns an event to push, or null.</summary>
        public m_triggering_event_toc Step(float dt)
        {
            lock (lk)
            {
                bool stopped = paused || inCut || ended;
                if (!stopped && freezeLeft > 0) freezeLeft -= dt;
                if (stopped || freezeLeft > 0)
                {
                    foreach (var p in P) p.Vx = p.Vz = 0;
                    bvx = bvz = 0;
                    return null;
                }
                clockMs = Math.Min(clockMs + dt * 1000, Settings.MatchSeconds * 1000);
                double t = clockMs / 1000;
                m_triggering_event_toc push = null;
                for (int pid = 0; pid < N; pid++)
                {
                    Player p = P[pid];
                    float ox = p.X, oz = p.Z;
                    if (pid == UserPid)
                    {
                        float len = (float)Math.Sqrt(dirX * dirX + dirZ * dirZ);
                        bool dashing = dash && p.Energy > 0;
                        p.Energy = Math.Clamp(p.Energy + (dash ? -Settings.EnergyUse : Settings.EnergyBack) * dt, 0, Settings.EnergyMax);
                        if (p.Energy <= 0 && !shortSent)
                        {
                            shortSent = true;
                            push = new m_triggering_event_toc { event_id = 8, start_id = pid };
                        }
                        if (p.Energy > 20) shortSent = false;
                        float speed = len > 0.01f ? (dashing ? Settings.DashSpeed : Settings.Speed) / len : 0;
                        p.X = Math.Clamp(p.X + dirX * speed * dt, 0, Settings.FieldX);
                        p.Z = Math.Clamp(p.Z + dirZ * speed * dt, 0, Settings.FieldZ);
                    }
                    else
                    {
                        // A slow sway about the player's place.
                        p.X = p.HomeX + 1.2f * (float)Math.Sin(t * 0.6 + pid);
                        p.Z = p.HomeZ + 0.8f * (float)Math.Sin(t * 0.4 + 2 * pid);
                    }
                    p.Vx = (p.X - ox) / dt;
                    p.Vz = (p.Z - oz) / dt;
                    if (pid == UserPid && (p.Vx != 0 || p.Vz != 0)) p.Angle = (float)Math.Atan2(p.Vx, p.Vz);
                    else if (pid != UserPid) p.Angle = (float)Math.Atan2(bx - p.X, bz - p.Z);
                }
                if (holder >= 0)
                {
                    Player h = P[holder];
                    bx = h.X + 0.6f * (float)Math.Sin(h.Angle);
                    bz = h.Z + 0.6f * (float)Math.Cos(h.Angle);
                    bvx = h.Vx;
                    bvz = h.Vz;
                }
                return push;
            }
        }

        public m_entity_synchronization_event_toc Sync()
        {
            lock (lk)
            {
                var toc = new m_entity_synchronization_event_toc { timestamp = (int)clockMs };
                foreach (var p in P)
                    toc.movement_event_list.Add(new p_movement_event
                    {
                        energy = (int)Math.Round(p.Energy),
                        pos_x = Fix(p.X), pox_z = Fix(p.Z), angle = Fix(p.Angle),
                        vel_x = Fix(p.Vx), vel_z = Fix(p.Vz),
                        motion_type = MotionType.LinearMove,
                    });
                toc.ball_movement_event.pos = new p_vector3 { x = Fix(bx), y = Fix(Settings.BallRadius), z = Fix(bz) };
                toc.ball_movement_event.vel = new p_vector3 { x = Fix(bvx), y = 0, z = Fix(bvz) };
                return toc;
            }
        }

        void BackToPlaces()
        {
            foreach (var p in P)
            {
                p.X = p.HomeX; p.Z = p.HomeZ; p.Vx = p.Vz = 0;
                p.Angle = (float)Math.Atan2(CentreX - p.X, CentreZ - p.Z);
            }
            bx = CentreX; bz = CentreZ; bvx = bvz = 0;
            holder = -1;
        }

        public void Pause(bool yes) { lock (lk) paused = yes; }

        public void CutFinished()
        {
            lock (lk)
            {
                if (inCut) BackToPlaces();
                inCut = false;
            }
        }

        public m_cutscenes_toc Goal(int pid, int team, int assist)
        {
            lock (lk)
            {
                P[pid].Info.goals++;
                if (Valid(assist)) P[assist].Assists++;
                inCut = true;
                holder = -1;
                return new m_cutscenes_toc { type = 1, playerid = pid, teamid = team, another_playerid = Valid(assist) ? assist : -1 };
            }
        }

        public m_midfielder_toc Half()
        {
            lock (lk)
            {
                BackToPlaces();
                clockMs = Math.Max(clockMs, Settings.MatchSeconds * 500);
                freezeLeft = Settings.HalfCountDown;
                return new m_midfielder_toc { count_down = Settings.HalfCountDown };
            }
        }

        public m_triggering_event_toc Trigger(int eventId, int pid)
        {
            lock (lk)
            {
                if (eventId == 1)
                {
                    if (holder >= 0 && Team(holder) != Team(pid)) P[pid].Steals++;
                    else if (holder < 0 && lastPassBy >= 0 && Team(lastPassBy) != Team(pid)) P[pid].Intercepts++;
                    holder = pid;
                    lastPassBy = -1;
                }
                else if (eventId == 2) { lastPassBy = pid; if (holder == pid) holder = -1; }
                else if (eventId == 4 && holder == pid) holder = -1;
                return new m_triggering_event_toc { event_id = eventId, start_id = pid };
            }
        }

        /// <summary>Ends the match: the user's team result gives the experience (MatchData: win 50, draw 40, loss 35).</summary>
        public m_match_end_toc End(AccountStore accounts)
        {
            lock (lk)
            {
                ended = true;
                holder = -1;
                clockMs = Settings.MatchSeconds * 1000;
                var toc = new m_match_end_toc();
                int[] goals = new int[2];
                foreach (var p in P)
                {
                    int pid = p.Info.player_id;
                    goals[Team(pid)] += p.Info.goals;
                    var s = new m_player_statistic
                    {
                        player_id = pid, goals = p.Info.goals, assists = p.Assists, intercepts = p.Intercepts, steals = p.Steals,
                        score = Math.Min(1000, 600 + 150 * p.Info.goals + 80 * p.Assists + 40 * (p.Intercepts + p.Steals)),
                    };
                    toc.statistic_list.Add(s);
                }
                // The MVP: the best score, the user on a tie with the best.
                toc.mvp_id = UserPid;
                foreach (var s in toc.statistic_list)
                    if (s.score > toc.statistic_list[toc.mvp_id].score) toc.mvp_id = s.player_id;
                int mine = goals[Team(UserPid)], theirs = goals[1 - Team(UserPid)];
                int reward = mine > theirs ? 50 : mine < theirs ? 35 : 40;
                Role r = accounts.AddExp(Acc, reward);
                toc.reward_exp = reward;
                toc.cur_exp = r.Exp;
                toc.level = r.Level;
                return toc;
            }
        }

        /// <summary>join: a person takes over an NPC's player; leave: the NPC takes it back.</summary>
        public p_user_info SetHuman(int pid, string name)
        {
            lock (lk)
            {
                p_user_info i = P[pid].Info;
                i.is_npc = name == null;
                i.name = name ?? P[pid].NpcName;
                i.id = name == null ? P[pid].NpcId : 20001 + (ulong)pid;
            }
            return Info(pid);
        }
    }
}
