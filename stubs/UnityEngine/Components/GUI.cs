// Stands in for Unity's immediate-mode GUI (GUI, GUIStyle, GUISkin) and Gizmos: nothing is drawn.
// A button answers true once after the host clicks its label (GUI.HostClick).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        private static readonly HashSet<string> _clicked = new HashSet<string>();

        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>Host API (not Unity's): the next GUI.Button drawn with this label answers true, once.</summary>
        public static void HostClick(string label) => _clicked.Add(label);

        public static bool Button(Rect position, string text) => _clicked.Remove(text);

        public static void Label(Rect position, string text)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
