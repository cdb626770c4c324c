// Stand-in for the Unity engine's Camera (UnityEngine), the part beyond main/allCameras: it holds its view settings and maps between world and screen points; it renders nothing.
using System;

namespace UnityEngine
{
    public partial class Camera
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        /// <summary>The screen's size in pixels.</summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
        private Vector2 HalfView(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        /// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3((local.x / half.x + 1f) / 2f * pixelWidth, (local.y / half.y + 1f) / 2f * pixelHeight, local.z);
        }

        /// <summary>The world point under a screen pixel at distance position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * half.x, (position.y / pixelHeight * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>The ray from the near plane through a screen pixel, into the scene.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
