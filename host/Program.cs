// The start: does the Unity player's part for one build of the game. It builds the first scene, then reads
// typed lines from standard input and runs one frame after each; end of input quits.
using System;
using UnityEngine.Hosting;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var scene = "chattool";
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "-scene") scene = args[i + 1];

            if (!Player.Start(scene))
            {
                Console.Error.WriteLine($"Unknown scene '{scene}'. Scenes: {string.Join(", ", Player.Builds.Keys)}");
                return 1;
            }

            string line;
            while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
                Player.Run(line);

            Player.Quit();
            return 0;
        }
    }
}
