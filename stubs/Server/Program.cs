// The game server stand-in, not the real game server: a plain console program on 127.0.0.1 that
// lets the client run here. This file: settings, start-up and the console.
using System;
using System.IO;
using System.Threading;

namespace ServerStandIn
{
    /// <summary>Everything the stand-in is set up with.</summary>
    static class Settings
    {
        public const string Host = "127.0.0.1";
        /// <summary>The sign key, the same key and rule as GameModule's MD5Key.</summary>
        public const string MD5Key = "SIGN_KEY_PLACEHOLDER";
        /// <summary>HTTP /msg and /login: the client's ServerPORT (src/Resources/globalcfg.xml).</summary>
        public const int HttpPort = 9901;
        /// <summary>HTTP /get_server_list.php: UIGameNotice asks ServerIP:9903.</summary>
        public const int ListPort = 9903;
        public const int GatewayPort = 9905;
        public const int MatchPort = 9907;
        public static string DataPath;

        public const int SyncInterval = 200;      // ms between two M_SYNCHRONIZE_STATE
        public const int MatchSeconds = 300;      // total_match_time
        public const int StartCountDown = 4;      // m_login_toc.count_down, seconds
        public const int HalfCountDown = 5;       // m_midfielder_toc.count_down, seconds
        public const int EnergyMax = 100;
        public const float Speed = 5f, DashSpeed = 7f;           // m/s
        public const float EnergyUse = 25f, EnergyBack = 10f;    // per second
        public const float FieldX = 33.2f, FieldZ = 46.2f;       // the pitch, m; the home half is low z
        public const float BallRadius = 0.15f;
    }

    static class Program
    {
        static readonly object logLock = new object();

        public static void Log(string line)
        {
            lock (logLock) Console.WriteLine(line);
        }

        /// <summary>The text of a console line after its first `from` words, spaces kept.</summary>
        public static string Rest(string line, string[] w, int from)
        {
            int at = 0;
            for (int i = 0; i < from; i++) at = line.IndexOf(w[i], at, StringComparison.Ordinal) + w[i].Length;
            return line.Substring(at).Trim();
        }

        static int Main()
        {
            Settings.DataPath = Environment.GetEnvironmentVariable("SERVER_DATA_PATH");
            if (string.IsNullOrEmpty(Settings.DataPath))
                Settings.DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "FootballServerStandIn");

            var accounts = new AccountStore(Settings.DataPath);
            var http = new HttpFront(accounts);
            var gateway = new Gateway(accounts);
            var match = new MatchServer(accounts);
            http.Start();
            gateway.Up();
            match.Up();
            Log("game server stand-in (not the real server) on " + Settings.Host + ": http " + Settings.HttpPort + " (/msg, /login), server list " + Settings.ListPort +
                ", gateway " + Settings.GatewayPort + ", match " + Settings.MatchPort + "; data " + Settings.DataPath);
            Log("ready");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string reply;
                try
                {
                    switch (w[0])
                    {
                        case "quit":
                            Log("ok quit");
                            Environment.Exit(0);
                            return 0;
                        case "serverlist":
                            reply = http.Command(w, line);
                            break;
                        case "gw":
                            reply = gateway.Command(w);
                            break;
                        default:
                            reply = match.Command(w, line);
                            break;
                    }
                }
                catch (Exception e)
                {
                    reply = "error " + e.Message;
                }
                Log(reply);
            }
            // End of input: keep serving until the process is stopped.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
