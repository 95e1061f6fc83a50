using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests that use the game server stand-in's fixed ports (and so the player's logins) run one
    /// at a time, in this collection: [Collection("server")].
    /// </summary>
    [CollectionDefinition("server", DisableParallelization = true)]
    public class ServerCollection
    {
    }

    /// <summary>
    /// The built server stand-in (stubs/Server/bin/CONFIG/TFM/Server.dll) as a subprocess with its
    /// own fresh accounts folder (SERVER_DATA_PATH, deleted on Dispose): console commands on its
    /// input, its log read line by line. Started, it has printed "ready".
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        readonly Process proc;
        readonly List<string> lines = new List<string>();
        int cursor;

        /// <summary>The accounts folder; a test may put an accounts.json there before starting.</summary>
        public string DataDir { get; }

        public ServerProcess(string dataDir = null)
        {
            DataDir = dataDir ?? PlayerProcess.NewDataDir();
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); // tests/bin/CONFIG/TFM
            string dll = Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs", "Server", "bin", bin.Parent.Name, bin.Name, "Server.dll");
            var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
                StandardInputEncoding = new UTF8Encoding(false),
            };
            psi.Environment["SERVER_DATA_PATH"] = DataDir;
            proc = Process.Start(psi);
            proc.StandardInput.AutoFlush = true;
            proc.OutputDataReceived += (s, e) => Add(e.Data);
            proc.ErrorDataReceived += (s, e) => Add(e.Data == null ? null : "stderr: " + e.Data);
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            WaitFor("^ready$", 20);
        }

        void Add(string line)
        {
            if (line == null) return;
            lock (lines) { lines.Add(line); Monitor.PulseAll(lines); }
        }

        public string Output { get { lock (lines) return string.Join("\n", lines); } }

        /// <summary>Sends one console command and waits for its "ok ..." answer.</summary>
        public string Command(string command)
        {
            proc.StandardInput.WriteLine(command);
            return WaitFor("^ok " + Regex.Escape(command.Split(' ')[0]));
        }

        /// <summary>Waits for a log line matching the regex after the last one matched; fails with the log.</summary>
        public string WaitFor(string regex, double seconds = 15)
        {
            var re = new Regex(regex);
            var end = DateTime.UtcNow.AddSeconds(seconds);
            lock (lines)
            {
                while (true)
                {
                    for (; cursor < lines.Count; cursor++)
                        if (re.IsMatch(lines[cursor])) return lines[cursor++];
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || proc.HasExited)
                        throw new TimeoutException("server: no line matching /" + regex + "/; log:\n" + string.Join("\n", lines));
                    Monitor.Wait(lines, left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
                }
            }
        }

        public void Dispose()
        {
            try { if (!proc.HasExited) proc.Kill(true); } catch (InvalidOperationException) { }
            proc.WaitForExit();
            proc.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
