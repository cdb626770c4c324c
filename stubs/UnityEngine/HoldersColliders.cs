// Stand-in for the Unity engine's Collider, BoxCollider and MeshCollider (UnityEngine): they hold their shapes; nothing collides.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
    }
}
