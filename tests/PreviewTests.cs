/*
 * Runs Host.dll as its own dotnet process for the booth, standee and npc scenes. The file argument
 * and "-scene" are placed on its command line, typed command lines are piped to standard input,
 * and the printed scene is read back from standard output. Each run gets a separate preferences
 * file through the PLAYERPREFS variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class PreviewTests
    {
        /// <summary>The host started as its own program (the game reads the real command line) with these arguments first, fed typed lines.</summary>
        internal static string Host(string file, string scene, string lines)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            // The file string is split on spaces, so one string can carry several arguments; a
            // path that contains a space would be split too.
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll") }.Concat(file.Split(' ')).Concat(new[] { "-scene", scene })) start.ArgumentList.Add(arg);
            // A fresh GUID keeps runs from sharing stored preferences.
            start.Environment["PLAYERPREFS"] = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");
            using var host = Process.Start(start);
            host.StandardInput.Write(lines);
            // Closing input ends the command stream so the host can finish, and output is read to
            // the end before waiting so a full pipe cannot block the process.
            host.StandardInput.Close();
            var output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }

        [Fact]
        public void CommandLineParserShowsTheNamedBoothStandeeOrNpc()
        {
            // The banner text is changed so the output proves that the given file was loaded,
            // while the second booth keeps its own text.
            var booth = FairTests.TempFile("booth.json", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data/fair/booth_kiss.json")).Replace("KISS Selbsthilfe", "Mein Stand"));
            var shown = Host(booth, "booth", "wait 0.2\nshow\n");
            Assert.Contains("Booth/BoothModel1(Clone)/Sign/Banner: \"Mein Stand\"", shown);
            Assert.Contains("Booth/BoothModel1(Clone)/Sign/Logo: <texture logo_wide>", shown);
            Assert.Contains("TestBooth/BoothModel2(Clone)/Sign/Banner: \"Begegnungscafé\"", shown);

            shown = Host(FairTests.TempFile("standee.json", "{\"LogoURL\":\"Data/fair/logo_wide.png\",\"InfoJson\":\"fair/info_kiss.json\"}"), "standee", "wait 0.5\nshow\n");
            Assert.Contains("FairStandee/StandeeHorizontal/Canvas/Logo: <texture logo_wide>", shown);

            shown = Host("npc.json", "npc", "wait 0.1\nclick NPC\nwait 0.6\nshow\n");
            // The expected prefix is the NPC's look string, followed by the comment shown after
            // clicking it.
            Assert.Contains("NPC: [character 7,2,5,1,3,2,6,1,4,2,8,3,1,2,1,3,60,50", shown);
            Assert.Contains("NPC/CommentCanvas/CommentBubble/Text: \"Die Bühne ist gleich da vorne.\"", shown);
        }
    }
}
