// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUIStyle, GUISkin, TextAnchor): nothing is
// drawn; the labels each behaviour's OnGUI draws in a frame's GUI pass are kept for the host to show.
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Color textColor { get; set; } }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUISkin { public GUIStyle textArea { get; set; } = new GUIStyle(); }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Label(Rect position, string text, GUIStyle style) => ImGui.Drawn(text);
    }
}

namespace UnityEngine.Hosting
{
    /// <summary>The labels drawn in the last GUI pass, by the behaviour whose OnGUI drew them.</summary>
    public static class ImGui
    {
        static readonly Dictionary<Object, List<string>> s_Labels = new Dictionary<Object, List<string>>(ReferenceEqualityComparer.Instance);
        static Object s_Drawing;

        internal static void Begin() => s_Labels.Clear();
        internal static void Drawing(Object behaviour) => s_Drawing = behaviour;
        internal static void Drawn(string text)
        {
            if (!s_Labels.TryGetValue(s_Drawing, out var labels)) s_Labels[s_Drawing] = labels = new List<string>();
            labels.Add(text);
        }

        public static IReadOnlyList<string> LabelsOf(Component c) => s_Labels.TryGetValue(c, out var labels) ? labels : new List<string>();
    }
}
