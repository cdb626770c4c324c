// Stand-in for the Unity engine's Light, LightShadows and RenderSettings (UnityEngine): they hold the lighting values set on them and light nothing.
namespace UnityEngine
{
    public enum LightShadows
    {
        None,
        Hard,
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.None;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
