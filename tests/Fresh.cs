using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts a build of the game as a fresh program, with its prefs in a temporary file.</summary>
    public static class Fresh
    {
        /// <summary>A fresh start; with keepPrefs the prefs of the run before stay, as a restart of the program.</summary>
        public static void Start(string build, bool keepPrefs = false)
        {
            if (!keepPrefs)
                Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json"));
            Assert.True(Player.Start(build));
        }

        /// <summary>The saved prefs as the file holds them.</summary>
        public static string SavedPrefs() => File.Exists(Environment.GetEnvironmentVariable("PLAYERPREFS")) ? File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS")) : "";

        /// <summary>Runs typed lines as the host does and returns what they printed.</summary>
        public static string Run(params string[] lines)
        {
            var saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { foreach (var line in lines) Player.Run(line); }
            finally { Console.SetOut(saved); }
            return output.ToString();
        }
    }
}
