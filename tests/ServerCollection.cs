using System.IO;
using System.Text.RegularExpressions;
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
    /// Tests that run the client in-process share the engine stand-in (its objects, frames, input,
    /// console) and the client's singletons: they run one at a time, and alone, in this collection:
    /// [Collection("Engine")]. The in-process match has its own ("MatchEngine", with its fixture).
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    /// <summary>
    /// The built server stand-in (stubs/Server/bin/CONFIG/TFM/Server.dll) as a subprocess with its
    /// own accounts folder (SERVER_DATA_PATH, deleted on Dispose; a test may put an accounts.json
    /// there before starting): console commands on its input, its log read line by line. Started,
    /// it has printed "ready".
    /// </summary>
    public sealed class ServerProcess : ChildProcess
    {
        public ServerProcess(string dataDir = null)
            : base(Path.Combine(BuildOutput("Server"), "Server.dll"), "SERVER_DATA_PATH", dataDir, true)
        {
            WaitFor("^ready$", 20);
        }

        /// <summary>Sends one console command and waits for its "ok ..." answer.</summary>
        public string Command(string command)
        {
            Send(command);
            return WaitFor("^ok " + Regex.Escape(command.Split(' ')[0]));
        }
    }
}
