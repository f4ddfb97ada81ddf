// Stands in for Unity's immediate-mode GUI (GUI, GUISkin, GUIStyle): it draws nothing; GUI.Button answers true
// once, in the next OnGUI, for a label named with Engine.Tap (a label's line breaks read as spaces, or only its
// last line, as a status button's action); the labels of the last OnGUI pass are kept in Engine.GuiLabels; the next
// TextField returns the text given with Engine.TypeGui, as if typed into it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> pending = new List<string>();
        internal static readonly List<string> drawn = new List<string>();
        internal static string typed;
        static readonly List<string> taps = new List<string>();
        static GUISkin currentSkin = new GUISkin();

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get { return currentSkin; } set { currentSkin = value ?? new GUISkin(); } }

        public static bool Button(Rect position, string text) { return Clicked(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static string TextField(Rect position, string text)
        {
            string shown = typed ?? text;
            typed = null;
            return shown;
        }

        static bool Clicked(string text)
        {
            drawn.Add(text.Replace('\n', ' '));
            return taps.Remove(text.Replace('\n', ' ')) || taps.Remove(text.Substring(text.LastIndexOf('\n') + 1));
        }

        internal static void BeginFrame() { taps.Clear(); taps.AddRange(pending); pending.Clear(); drawn.Clear(); }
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
