// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): GUI, GUISkin, GUIStyle, TextAnchor and FontStyle hold the settings made and the last label drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight,
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle box = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static Color contentColor = Color.white;

        /// <summary>The text and place of the last label drawn.</summary>
        public static string lastLabel { get; private set; }
        public static Rect lastLabelRect { get; private set; }

        public static void Label(Rect position, string text)
        {
            lastLabel = text;
            lastLabelRect = position;
        }
    }
}
