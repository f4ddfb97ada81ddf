// Stands in for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle): it draws nothing; GUI.Button answers true
// once, in the next OnGUI, for a label named with Engine.Tap (a label of several lines: any one of them).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> pending = new List<string>();
        static readonly List<string> taps = new List<string>();
        static GUISkin currentSkin = new GUISkin();

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get { return currentSkin; } set { currentSkin = value ?? new GUISkin(); } }

        public static bool Button(Rect position, string text) { return Tapped(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Tapped(text); }
        static bool Tapped(string text) { return taps.Remove(text) || System.Array.Exists(text.Split('\n'), taps.Remove); }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static string TextField(Rect position, string text) { return text; }

        internal static void BeginFrame() { taps.Clear(); taps.AddRange(pending); pending.Clear(); }
        internal static void EndFrame() { taps.Clear(); }
    }

    public sealed class GUISkin
    {
        public GUIStyle button { get; set; } = new GUIStyle("button");
        public GUIStyle label { get; set; } = new GUIStyle("label");
    }

    public sealed class GUIStyle
    {
        readonly string styleName;
        public GUIStyle(string styleName) { this.styleName = styleName; }
        public GUIStyle(GUIStyle other) { styleName = other.styleName; fontSize = other.fontSize; }
        public int fontSize { get; set; }
    }
}
