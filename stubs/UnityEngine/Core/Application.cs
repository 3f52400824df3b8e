// Stand-in for UnityEngine's Application and Screen (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Comes from GAME_DATA_DIR, or else a data folder under the working directory, rather than
        /// the per-platform folder Unity supplies.
        /// </summary>
        public static string persistentDataPath { get; internal set; } =
            Environment.GetEnvironmentVariable("GAME_DATA_DIR") is { Length: > 0 } d ? d : Path.Combine(Directory.GetCurrentDirectory(), "data");
        // The project folder whose Resources the build ships (Resources.Load reads <dataPath>/Resources).
        public static string dataPath { get; internal set; } = BuildFolder;
        internal static string BuildFolder => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static string identifier => "com.example.game";
        public static string version => "1.0";
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static bool isPlaying => true;

        internal static readonly List<string> openedUrls = new List<string>();
        internal static bool quitRequested;
        /// <summary>
        /// OpenURL only records the URL and Quit only sets a flag; Unity opens the URL and quits
        /// the player.
        /// </summary>
        public static void OpenURL(string url) => openedUrls.Add(url);
        public static void Quit() => quitRequested = true;
    }

    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // Turning between portrait and landscape swaps width and height.
        public static ScreenOrientation orientation
        {
            get => current;
            set
            {
                if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown
                    && IsLandscape(value) != (width > height)) (width, height) = (height, width);
                current = value;
            }
        }
        static bool IsLandscape(ScreenOrientation o) => o == ScreenOrientation.LandscapeLeft || o == ScreenOrientation.LandscapeRight;
    }
}
