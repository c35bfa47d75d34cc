// Stand-in for Unity's Application, Time, Screen, Cursor and Debug: plain state, a fixed frame time of 1/60 s,
// log lines to standard error and StandIn.Log. Leaves out real windows, displays and platform queries.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath => StandIn.DataPath;

        public static string persistentDataPath => System.IO.Directory.CreateDirectory(StandIn.PersistentDataPath).FullName;

        public static bool isPlaying => !StandIn.QuitRequested;

        /// <summary>
        /// Only sets a flag here; Unity closes the running player instead.
        /// </summary>
        public static void Quit() => StandIn.QuitRequested = true;
    }

    public static class Time
    {
        public const float FrameTime = 1f / 60f;

        public static float time => frameCount * FrameTime;

        public static int frameCount { get; internal set; }

        public static float deltaTime => FrameTime;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;

        public static int height { get; internal set; } = 720;

        public static bool fullScreen { get; set; }

        /// <summary>
        /// A fixed pair of sizes here, whatever the display; Unity lists the resolutions the
        /// display supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1280, 720, false);
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Write("Log", message);

        public static void LogWarning(object message) => Write("Warning", message);

        public static void LogError(object message) => Write("Error", message);

        public static void LogException(Exception exception) => Write("Exception", exception);

        private static void Write(string kind, object message)
        {
            var line = $"{kind}: {message}";
            lock (StandIn.Log)
            {
                StandIn.Log.Add(line);
            }
            if (StandIn.LogToStandardError)
            {
                Console.Error.WriteLine(line);
            }
        }
    }
}
