// The game server stand-in, not the real game server. This file: the accounts (kept in a small
// JSON file in the data folder), their roles and records, and the gateway and match keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using message;

namespace ServerStandIn
{
    class Role
    {
        public ulong RoleId { get; set; }
        public int Pos { get; set; }
        public int Level { get; set; }
        public int Exp { get; set; }
    }

    class Account
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public ulong Id { get; set; }
        public List<Role> Roles { get; set; } = new List<Role>();
    }

    /// <summary>Error codes of MSG_ERROR (RetErrorMsg.RetCode) and of /login's ErrorCode.</summary>
    static class Err
    {
        public const int BadSign = 1, UnknownAccount = 2, BadPassword = 3, UnknownCommand = 4, UnknownRole = 5;
    }

    class AccountStore
    {
        public const int MaxLevel = 10;
        readonly string file;
        readonly object lk = new object();
        readonly Dictionary<string, Account> byName = new Dictionary<string, Account>();
        readonly Dictionary<string, string> gatewayKeys = new Dictionary<string, string>(); // account -> key
        readonly Dictionary<string, string> matchKeys = new Dictionary<string, string>();   // account -> key

        public AccountStore(string dir)
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "accounts.json");
            if (File.Exists(file))
                foreach (var a in JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(file)))
                    byName[a.Name] = a;
        }

        /// <summary>The experience a level needs, as src/Resources/config/PlayerLevelConfig.xml: 600 at LV 1, +200 a level.</summary>
        public static int Need(int level)
        {
            return 400 + 200 * level;
        }

        void Save()
        {
            var list = new List<Account>(byName.Values);
            File.WriteAllText(file, JsonSerializer.Serialize(list, new JsonSerializerOptions { WriteIndented = true }));
        }

        public Account Find(string name)
        {
            lock (lk) return name != null && byName.TryGetValue(name, out var a) ? a : null;
        }

        /// <summary>A new account with a new password and three roles (positions, levels 1..10, exp below the need).</summary>
        public Account Create()
        {
            lock (lk)
            {
                ulong id = 100001;
                foreach (var a in byName.Values) id = Math.Max(id, a.Id + 1);
                var acc = new Account { Name = "u" + id, Password = Guid.NewGuid().ToString("N").Substring(0, 8), Id = id };
                for (int i = 0; i < 3; i++)
                {
                    int level = 1 + (int)((id + (ulong)i * 4) % MaxLevel);
                    acc.Roles.Add(new Role
                    {
                        RoleId = id * 10 + (ulong)i + 1,
                        Pos = 1 + (int)((id + (ulong)i) % 4),
                        Level = level,
                        Exp = (int)((id * 37 + (ulong)i * 101) % (ulong)Need(level)),
                    });
                }
                byName[acc.Name] = acc;
                Save();
                return acc;
            }
        }

        /// <summary>Set by the console's `gw badkey on`: QUERY_GW_ADDR then hands out a key the gateway refuses.</summary>
        public volatile bool BadGatewayKeys;

        public string NewGatewayKey(Account a) { return BadGatewayKeys ? "bad-key" : NewKey(gatewayKeys, a); }
        public string NewMatchKey(Account a) { return NewKey(matchKeys, a); }
        public Account ByGatewayKey(string key) { return ByKey(gatewayKeys, key); }
        public Account ByMatchKey(string key) { return ByKey(matchKeys, key); }

        string NewKey(Dictionary<string, string> keys, Account a)
        {
            lock (lk) return keys[a.Name] = Guid.NewGuid().ToString("N");
        }

        Account ByKey(Dictionary<string, string> keys, string key)
        {
            lock (lk)
            {
                if (string.IsNullOrEmpty(key)) return null;
                foreach (var kv in keys)
                    if (kv.Value == key) return byName[kv.Key];
                return null;
            }
        }

        /// <summary>Adds a match's experience to the account's first role (levels up to 10; an account
        /// without roles gets one at level 1); returns the role.</summary>
        public Role AddExp(Account a, int reward)
        {
            lock (lk)
            {
                if (a.Roles.Count == 0) a.Roles.Add(new Role { RoleId = a.Id * 10 + 1, Pos = 1, Level = 1 });
                Role r = a.Roles[0];
                r.Exp += reward;
                while (r.Level < MaxLevel && r.Exp >= Need(r.Level))
                {
                    r.Exp -= Need(r.Level);
                    r.Level++;
                }
                r.Exp = Math.Min(r.Exp, Need(r.Level) - 1);
                Save();
                return r;
            }
        }

        public m_view_role_list_toc RoleList(Account a)
        {
            var toc = new m_view_role_list_toc();
            lock (lk)
                foreach (var r in a.Roles)
                    toc.list.Add(new m_view_role_list_toc.m_role_info_item { role_id = r.RoleId, pos = r.Pos, level = r.Level, exp = r.Exp });
            return toc;
        }

        /// <summary>Today, week and career records made from the role: plausible, and today within week within career.</summary>
        public static m_view_role_statistic_toc Statistic(Role r)
        {
            int seed = (int)(r.RoleId % 97);
            return new m_view_role_statistic_toc
            {
                today_record = Record(1 + seed % 4, seed),
                week_record = Record(6 + seed % 9 + r.Level, seed),
                career_record = Record(30 + seed + r.Level * 12, seed),
            };
        }

        static p_role_record Record(int matches, int seed)
        {
            int wins = matches * (40 + seed % 20) / 100;
            int draw = matches * (15 + seed % 10) / 100;
            return new p_role_record
            {
                match_count = matches,
                wins = wins,
                draw = draw,
                failure = matches - wins - draw,
                score = matches * (600 + seed * 3),   // sum of match scores x100: an average of 6.0..8.9
                mvp_count = matches * (10 + seed % 15) / 100,
                goal_count = matches * (50 + seed % 80) / 100,
                assist_count = matches * (30 + seed % 50) / 100,
                intercept_count = matches * (80 + seed % 90) / 100,
                steal_count = matches * (60 + seed % 70) / 100,
            };
        }
    }
}
