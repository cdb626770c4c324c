// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): GUI, GUISkin, GUIStyle, TextAnchor and FontStyle hold the settings made; nothing is drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperRight,
    }

    public enum FontStyle
    {
        Normal,
        Italic,
    }

    public class GUIStyle
    {
        public int fontSize;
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

        public static void Label(Rect position, string text)
        {
        }
    }
}
