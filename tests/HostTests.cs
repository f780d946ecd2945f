/*
 * Runs Program.Main on the chattool scene with console input replaced by typed lines and a fresh
 * prefs file, then checks that an unknown command is reported, that quit ends the program and
 * returns 0, and that no line after quit is run.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void TheHostRunsTypedLinesUntilQuit()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json"));
            var savedIn = Console.In;
            var savedOut = Console.Out;
            var output = new StringWriter();
            Console.SetIn(new StringReader("states\nwait 1\nbogus\nquit\nwait 5\n"));
            Console.SetOut(output);
            try { Assert.Equal(0, Program.Main(new[] { "-scene", "chattool" })); }
            finally { Console.SetIn(savedIn); Console.SetOut(savedOut); }

            Assert.Contains("Unknown command 'bogus'.", output.ToString());
            Assert.True(Engine.HasQuit);
            // 1 frame for states, 60 for wait 1, one for quit; the wait after quit is not run.
            Assert.Equal(62, Time.frameCount);
        }
    }
}
