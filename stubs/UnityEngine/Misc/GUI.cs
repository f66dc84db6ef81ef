// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUISkin, GUIText) (Unity engine API): written from the
// game's calls. Nothing is drawn: each frame's OnGUI controls are recorded in GUI.Drawn (label or button text),
// and a button "clicked" through the stand-in-only GUI.Click returns true at the next OnGUI.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState { public Color textColor { get; set; } = Color.black; }

    public class GUIStyle
    {
        public GUIStyle() { }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle textField { get; } = new GUIStyle();
    }

    public static class GUI
    {
        static readonly HashSet<string> s_clicks = new HashSet<string>();
        /// <summary>Stand-in-only: the controls drawn by the last frame's OnGUI calls ("label:text", "button:text").</summary>
        public static readonly List<string> Drawn = new List<string>();
        static readonly List<string> s_frame = new List<string>();

        static GUI()
        {
            Engine.AfterFrame += () => { Drawn.Clear(); Drawn.AddRange(s_frame); s_frame.Clear(); };
            Engine.ResetHooks += () => { Drawn.Clear(); s_frame.Clear(); s_clicks.Clear(); };
        }

        public static GUISkin skin { get; set; } = new GUISkin();
        public static bool enabled { get; set; } = true;

        /// <summary>Stand-in-only: the button with this text reports a click at the next OnGUI.</summary>
        public static void Click(string text) { s_clicks.Add(text); }

        public static void Label(Rect position, string text) { s_frame.Add("label:" + text); }
        public static void Label(Rect position, string text, GUIStyle style) { s_frame.Add("label:" + text); }
        public static bool Button(Rect position, string text)
        {
            s_frame.Add("button:" + text);
            return enabled && s_clicks.Remove(text);
        }
        public static string TextField(Rect position, string text)
        {
            s_frame.Add("field:" + text);
            return text;
        }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    [System.Obsolete]
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Material material { get; set; } = new Material();
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7, Layout = 8 }

    /// <summary>The GUI event being processed: with no pointer on the GUI, a layout event at the pointer.</summary>
    public class Event
    {
        public static Event current { get; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public Vector2 mousePosition { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }
        public void Use() { }
    }

    /// <summary>JSON of an object's public and serialized fields.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var fields = obj.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            var parts = new List<string>();
            foreach (var f in fields)
                if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    parts.Add(System.Text.Json.JsonSerializer.Serialize(f.Name) + ":" + Value(f.GetValue(obj)));
            return "{" + string.Join(",", parts) + "}";
        }
        static string Value(object v)
        {
            if (v is System.Enum) v = System.Convert.ToInt32(v);
            return v == null || v.GetType().IsPrimitive || v is string ? System.Text.Json.JsonSerializer.Serialize(v ?? "") : ToJson(v);
        }
    }
}
