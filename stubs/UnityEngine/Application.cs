// Stands in for the Unity player's device side: Application (data folder, URLs, quitting), Screen (a portrait phone
// screen, 1080 x 1920 unless the player sets another), Input (keys from Engine.Key) and Debug (logging to standard
// error).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

    public static class Application
    {
        static string dataFolder = Path.Combine(Path.GetTempPath(), "kitchen-data");

        /// <summary>The data folder; the player and the tests set it before anything reads it.</summary>
        public static string persistentDataPath { get { return dataFolder; } set { dataFolder = value; } }
        public static string temporaryCachePath
        {
            get { var p = Path.Combine(dataFolder, "cache"); Directory.CreateDirectory(p); return p; }
        }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string version { get { return "1.0"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Console.Error.WriteLine("OpenURL: " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        static int screenWidth = 1080, screenHeight = 1920;

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }
        /// <summary>The device's screen size; the player sets it at start from its setting.</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { screenWidth = width; screenHeight = height; }
        static Rect? screenSafeArea;
        /// <summary>The part of the screen clear of a notch or a home indicator; a test sets it.</summary>
        public static void SetSafeArea(Rect area) { screenSafeArea = area; }
        public static Rect safeArea { get { return screenSafeArea ?? new Rect(0, 0, width, height); } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum KeyCode { None = 0, Escape = 27, H = 104 }

    public static class Input
    {
        internal static readonly List<KeyCode> pending = new List<KeyCode>();
        static readonly List<KeyCode> down = new List<KeyCode>(), up = new List<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        // A key named by Engine.Key goes down in the next frame and up in the one after.
        internal static void Step()
        {
            up.Clear();
            up.AddRange(down);
            down.Clear();
            down.AddRange(pending);
            pending.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
            Engine.Errors.Add(message?.ToString() ?? "Null");
        }
        public static void Break() { Console.Error.WriteLine("Debug.Break"); }
    }
}
