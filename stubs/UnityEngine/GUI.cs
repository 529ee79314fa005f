// Stand-in for the engine's immediate-mode GUI: labels drawn in OnGUI are recorded for the host to show.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn during the last frame's OnGUI.</summary>
        public static readonly List<string> Labels = new List<string>();
        internal static void BeginFrame() { Labels.Clear(); }
        public static void Label(Rect position, string text) { Labels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Labels.Add(text); }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text) { GUI.Labels.Add(text); }
    }

    public class Event
    {
        /// <summary>The pointer as the immediate-mode GUI sees it: y counted down from the top of the screen.</summary>
        public static Event current { get { return new Event(); } }
        public Vector2 mousePosition { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }
    }
}
