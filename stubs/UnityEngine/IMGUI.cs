// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI): nothing is drawn; buttons and texts are
// recorded per frame so the host can list them, and the host presses a button by its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIContent
    {
        internal readonly string text;

        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
    }

    public class GUIStyle
    {
        private const int DefaultFontSize = 13;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            normal.textColor = other.normal.textColor;
        }

        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();

        private int Size { get { return fontSize > 0 ? fontSize : font != null ? font.fontSize : DefaultFontSize; } }

        // Approximate metrics: a character is 0.6 of the font size wide, a line 1.2 of it high.
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = content.text.Split('\n');
            int widest = 0;
            foreach (string line in lines) widest = System.Math.Max(widest, line.Length);
            return new Vector2(fixedWidth > 0f ? fixedWidth : 0.6f * Size * widest, fixedHeight > 0f ? fixedHeight : 1.2f * Size * lines.Length);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f) return fixedHeight;
            int perLine = System.Math.Max(1, (int)(width / (0.6f * Size)));
            int lines = 0;
            foreach (string line in content.text.Split('\n'))
                lines += wordWrap ? System.Math.Max(1, (line.Length + perLine - 1) / perLine) : 1;
            return 1.2f * Size * lines;
        }
    }

    public class GUISkin
    {
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle { wordWrap = true };
        public GUIStyle verticalScrollbar { get; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; } = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb { get; } = new GUIStyle();
    }

    public static class GUI
    {
        private static readonly List<string> buttons = new List<string>();
        private static readonly List<string> labels = new List<string>();
        private static string pressed;
        private static bool inPass;

        static GUI() { Player.FrameReset += () => { buttons.Clear(); labels.Clear(); pressed = null; skin = new GUISkin(); }; }

        public static GUISkin skin { get; private set; } = new GUISkin();

        /// <summary>The labels of the buttons drawn in the last OnGUI pass.</summary>
        public static IReadOnlyList<string> DrawnButtons { get { return buttons; } }

        /// <summary>The texts of the labels and boxes drawn in the last OnGUI pass.</summary>
        public static IReadOnlyList<string> DrawnLabels { get { return labels; } }

        /// <summary>Presses the button with this label (a line break may be written as a space) in the next OnGUI pass.</summary>
        public static void Press(string label) { pressed = Plain(label); }

        private static string Plain(string s) { return s.Replace("\r", "").Replace('\n', ' ').Trim(); }

        internal static void BeginFrame()
        {
            buttons.Clear();
            labels.Clear();
            inPass = true;
        }

        internal static void EndFrame()
        {
            inPass = false;
            pressed = null;
        }

        public static bool Button(Rect position, string text)
        {
            buttons.Add(text);
            // Unlike the engine, no input is read. True comes back only inside a pass, for the
            // first button whose label, flattened by Plain, matches the pending Press. That press
            // is then spent, so a later button with the same label stays false.
            if (!inPass || pressed == null || pressed != Plain(text)) return false;
            pressed = null;
            return true;
        }

        /// <summary>
        /// Nothing is drawn, and position and style are ignored. Only a non-empty text is recorded.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Record(text); }

        public static void Box(Rect position, string text) { Record(text); }

        private static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text)) labels.Add(text);
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            // The scroll position comes back unchanged, since no scroll input is read, unlike the
            // engine, which updates it.
            return scrollPosition;
        }

        public static void EndScrollView() { }
    }
}
