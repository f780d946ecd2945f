// Stand-in for the Unity engine's Screen, Resolution and FullScreenMode: a 1920x1080 @ 60 Hz display and a game window the game may resize.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] Supported = { Res(1280, 720), Res(1280, 1024), Res(1600, 900), Res(1920, 1080), Res(2560, 1440), Res(3840, 2160) };
        static Resolution Res(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set { if (value != fullScreen) fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        }
        /// <summary>Host hook: the screen as at program start.</summary>
        public static void ResetAll() => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);

        public static Resolution[] resolutions => (Resolution[])Supported.Clone();
        // As documented: unless the game runs in exclusive fullscreen, this is the display's resolution.
        public static Resolution currentResolution => fullScreenMode == FullScreenMode.ExclusiveFullScreen ? Res(width, height) : Res(1920, 1080);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }
}
