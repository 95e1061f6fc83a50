using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// A built program (a DLL run by dotnet, in its own folder) as a subprocess with a data folder of
    /// its own: lines on its standard input, its output (and its errors, marked "stderr: ") kept line
    /// by line.
    /// </summary>
    public abstract class ChildProcess : IDisposable
    {
        readonly Process proc;
        readonly List<string> lines = new List<string>();
        readonly bool deleteData;
        int cursor;

        /// <summary>The data folder of this run.</summary>
        public string DataDir { get; }

        /// <summary>A fresh empty folder under the temp folder (the caller deletes it).</summary>
        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The build output of a stubs/ program (stubs/PROJECT/bin/CONFIG/TFM, as the tests' own).</summary>
        public static string BuildOutput(string project)
        {
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); // tests/bin/CONFIG/TFM
            return Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, "stubs", project, "bin", bin.Parent.Name, bin.Name);
        }

        /// <summary>Starts the DLL with the environment variable dataVar naming dataDir (a fresh one
        /// when null); deleteData: the folder is deleted on Dispose.</summary>
        protected ChildProcess(string dll, string dataVar, string dataDir, bool deleteData)
        {
            DataDir = dataDir ?? NewDataDir();
            this.deleteData = deleteData;
            var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
                StandardInputEncoding = new UTF8Encoding(false),
                WorkingDirectory = Path.GetDirectoryName(dll),
            };
            psi.Environment[dataVar] = DataDir;
            proc = Process.Start(psi);
            proc.StandardInput.AutoFlush = true;
            proc.OutputDataReceived += (s, e) => Add(e.Data);
            proc.ErrorDataReceived += (s, e) => Add(e.Data == null ? null : "stderr: " + e.Data);
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
        }

        void Add(string line)
        {
            if (line == null) return;
            lock (lines) { lines.Add(line); Monitor.PulseAll(lines); }
        }

        /// <summary>Every line printed so far.</summary>
        public List<string> Lines { get { lock (lines) return lines.ToList(); } }
        public string Output => string.Join("\n", Lines);
        public int ExitCode => proc.ExitCode;

        /// <summary>Writes one line (a command) on its input.</summary>
        public void Send(string command)
        {
            proc.StandardInput.WriteLine(command);
        }

        /// <summary>
        /// Waits for a line matching the regex after the last line a WaitFor matched (so successive
        /// waits read forward), and returns it; fails with the output so far on a timeout or exit.
        /// </summary>
        public string WaitFor(string regex, double seconds = 15)
        {
            var re = new Regex(regex);
            var end = DateTime.UtcNow.AddSeconds(seconds);
            bool drained = false;
            while (true)
            {
                lock (lines)
                {
                    for (; cursor < lines.Count; cursor++)
                        if (re.IsMatch(lines[cursor])) return lines[cursor++];
                }
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || drained)
                    throw new TimeoutException(GetType().Name + ": no line matching /" + regex + "/ " + (drained ? "before it exited" : "in " + seconds + " s")
                        + "; output:\n" + Output);
                if (proc.HasExited) { proc.WaitForExit(); drained = true; continue; }
                lock (lines) Monitor.Wait(lines, left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
            }
        }

        /// <summary>Waits until it ends by itself; false on a timeout.</summary>
        public bool WaitExit(double seconds = 10)
        {
            if (!proc.WaitForExit((int)(seconds * 1000))) return false;
            proc.WaitForExit(); // the output is read to its end
            return true;
        }

        /// <summary>Ends its input (the player quits as at `quit`) and waits; the exit code.</summary>
        public int Stop(double seconds = 10)
        {
            if (!proc.HasExited)
            {
                try { proc.StandardInput.Close(); } catch (IOException) { }
                if (!WaitExit(seconds)) throw new TimeoutException(GetType().Name + " did not stop; output:\n" + Output);
            }
            return proc.ExitCode;
        }

        public void Dispose()
        {
            try { if (!proc.HasExited) proc.Kill(true); } catch (InvalidOperationException) { }
            proc.WaitForExit();
            proc.Dispose();
            if (deleteData) try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The built player (Player.dll beside the tests, or in another folder) run as a user would:
    /// commands on its standard input, its output read line by line. Each run gets its own
    /// PlayerPrefs folder (PERSISTENT_DATA_PATH): a fresh one, deleted on Dispose, or one the test
    /// passes (kept).
    /// </summary>
    public sealed class PlayerProcess : ChildProcess
    {
        public PlayerProcess(string dataDir = null, string folder = null)
            : base(Path.Combine(folder ?? AppContext.BaseDirectory, "Player.dll"), "PERSISTENT_DATA_PATH", dataDir, dataDir == null)
        {
        }

        /// <summary>The PlayerPrefs saved in a PlayerPrefs folder: {"Ints":{...},"Strings":{...}}.</summary>
        public static JsonElement Prefs(string dataDir) =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.json"))).RootElement;

        /// <summary>Sends "screen" and returns the dump it prints.</summary>
        public ScreenDump Screen(double seconds = 10)
        {
            Send("screen");
            WaitFor("^--- screen$", seconds);
            WaitFor("^--- end$", seconds);
            var all = Lines;
            int end = all.LastIndexOf("--- end"), start = all.LastIndexOf("--- screen", end);
            return new ScreenDump(all.GetRange(start + 1, end - start - 1));
        }

        /// <summary>Screens until one satisfies the test (at most 10 s), and returns it.</summary>
        public ScreenDump ScreenUntil(Func<ScreenDump, bool> ok)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            for (var s = Screen(); ; s = Screen())
            {
                if (ok(s)) return s;
                if (DateTime.UtcNow >= end) throw new TimeoutException("screen never came; output:\n" + Output);
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// One `screen` dump: for each active object that shows something, its path and its widgets'
    /// kinds (label, sprite, input, slider) and values (escapes undone).
    /// </summary>
    public sealed class ScreenDump
    {
        public readonly List<(string Path, string Kind, string Value)> Items = new List<(string, string, string)>();

        public ScreenDump(IEnumerable<string> dumpLines)
        {
            foreach (var line in dumpLines)
            {
                var f = line.Split('\t');
                for (int i = 1; i + 1 < f.Length; i += 2) Items.Add((f[0], f[i], Unescape(f[i + 1])));
            }
        }

        /// <summary>The value shown by the object of that name or path end (e.g. "UILogin(Clone)/Label_UID"),
        /// of that kind if given; null when not shown.</summary>
        public string Value(string nameOrPathEnd, string kind = null)
        {
            foreach (var it in Items)
                if ((it.Path == nameOrPathEnd || it.Path.EndsWith("/" + nameOrPathEnd)) && (kind == null || it.Kind == kind))
                    return it.Value;
            return null;
        }

        /// <summary>Whether an object of that name or path end is shown.</summary>
        public bool Shows(string nameOrPathEnd) => Items.Any(it => it.Path == nameOrPathEnd || it.Path.EndsWith("/" + nameOrPathEnd));

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
            }
            return sb.ToString();
        }
    }
}
