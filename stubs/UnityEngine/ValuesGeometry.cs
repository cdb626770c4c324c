// Stand-in for the Unity engine's Rect, Bounds, Ray, Plane and LayerMask (UnityEngine): plain geometry values.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin => Math.Min(x, x + width);
        public float xMax => Math.Max(x, x + width);
        public float yMin => Math.Min(y, y + height);
        public float yMax => Math.Max(y, y + height);
    }

    /// <summary>An axis-aligned box.</summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }
    }

    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            _direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return _origin; }
        }

        public Vector3 direction
        {
            get { return _direction; }
        }

        public Vector3 GetPoint(float distance) => _origin + _direction * distance;
    }

    /// <summary>The points p with Dot(normal, p) + distance == 0.</summary>
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, float d)
        {
            _normal = inNormal.normalized;
            _distance = d;
        }

        /// <summary>
        /// True when the ray meets the plane in front of its origin; enter is the distance along the
        /// ray (negative when the plane lies behind, 0 when the ray runs parallel to it).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, _normal);
            float toPlane = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Math.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }

    public struct LayerMask
    {
        private static readonly string[] BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        /// <summary>Index of a built-in layer by name, -1 for any other name.</summary>
        public static int NameToLayer(string layerName) =>
            layerName == null ? -1 : Array.IndexOf(BuiltinLayers, layerName);
    }
}
