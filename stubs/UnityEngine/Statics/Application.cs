// Stand-in for the Unity engine's Application class: the data path, quitting, URLs and log events.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        public static bool isPlaying => true;
        /// <summary>The folder Data beside the program.</summary>
        public static string dataPath { get; } = Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');
        public static string productName => "Game";

        public static void Quit() => Hosting.Engine.RequestQuit();
        public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
