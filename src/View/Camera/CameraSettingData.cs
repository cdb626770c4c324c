/*
 * Holds one named set of camera values (rotation, offset, clip offsets, visibility map distance
 * and size) as component fields; the inspector hides _storageId.
 */
using UnityEngine;

namespace View.Camera
{
    public class CameraSettingData : MonoBehaviour
    {
        public string _name;
        public Vector3 _eulerRotation;
        public Vector3 _offset;
        public float _nearClipOffset;
        public float _farClipOffset;
        public float _visibilityMapDistance;
        public float _size;
        [HideInInspector]
        public int _storageId;
    }
}
