using UnityEngine;

namespace View.Camera
{
    /// <summary>
    /// Billboard is used to make an object always face the camera
    /// </summary>
    public class Billboard : MonoBehaviour
    {
        /// <summary>
        /// Offset is local and is oriented along the camera
        /// </summary>
        public Vector3 _offset = Vector3.zero;
        /// <summary>
        /// Force the object to always be the same size on screen regardless of distance
        /// </summary>
        public bool _forceScreenSize;
        public float _freeSizeAtFarDistance;

        public Vector3 _basePosition;
        public Vector3 _scale;

        void OnEnable()
        {
            _basePosition = transform.localPosition;
            _scale = transform.localScale;
        }

        void Update()
        {
            //Rotate to face camera
            transform.rotation = UnityEngine.Camera.main.transform.rotation;
            //Scale according to distance to camera
            if (_forceScreenSize)
            {
                // The distance to the camera is the scale factor, so the on-screen size stays
                // about constant as the object moves away.
                var scale = (transform.position - UnityEngine.Camera.main.transform.position).magnitude;
                // With a far distance set, the factor is divided by it and capped at 1, e.g. at
                // distance 5 with limit 10 the scale is half; beyond the limit the object keeps
                // its base size.
                if (_freeSizeAtFarDistance != 0.0f)
                {
                    if (scale > _freeSizeAtFarDistance)
                        scale = 1.0f;
                    else
                        scale /= _freeSizeAtFarDistance;
                }

                transform.localScale = _scale * scale;
            }
            //Offset the right way
            if (_offset != Vector3.zero)
            {
                // The offset is turned into camera space each frame and added to the position
                // saved in OnEnable, not to the current one, so it never builds up.
                var globalOffset = UnityEngine.Camera.main.transform.rotation * _offset;
                transform.localPosition = _basePosition + globalOffset;
            }
        }
    }
}
