using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALLALIN.Tests
{
    /// <summary>
    /// Points HOME at a fresh folder before any test runs, so the account and highscore files
    /// (isolated storage under $HOME/.local/share) never touch the user's own.
    /// </summary>
    static class TestEnvironment
    {
        public static readonly CasinoServer.CasinoServer Server = new CasinoServer.CasinoServer(0);

        public static readonly string Home = Path.Combine(Path.GetTempPath(), "vallalin-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // The game's server calls go to the casino server stand-in on a free local port; it
            // is stopped (the runs are offline) except in the tests that start it.
            Server.Start();
            Server.Stop();
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + Server.Port);
        }
    }
}
