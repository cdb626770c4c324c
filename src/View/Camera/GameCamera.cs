/*
 * Keeps a base camera position and shakes the camera around it. Start stores that base and creates
 * an inactive helper object. SetPosition stores it again after something else moves the camera.
 * Either ShakeCamera or a hitpoint loss reported to RegisterPlayerCallbacks sets a timer. While it
 * runs, Update puts the camera at the base plus _offset plus a random jitter sized by _shakeCurve.
 */
using Core;
using Model.RPG.Characters;
using UnityEngine;

namespace View.Camera
{
    public class GameCamera : MonoBehaviour
    {
        [System.Serializable]
        public class OffsetScaleCamera
        {
            public float _angle;
            public float _deltaAngle;
            public float _distance = 1;
            public float _height = 1;
            public float _eyeheight = 1;
        }

        public bool _override;
        public OffsetScaleCamera _offsetScaleCombatCam = new OffsetScaleCamera();
        public float _nearClipOffset = 15;
        public float _farClipOffset = 15;
        public float _fightCameraSpeed = 1;
        public Vector3 _offset = Vector3.zero;
        public float _visibilityMapDistance = 0.065f;
        public float _shakeAmount = 0.1f;
        public float _shakeDuration = 0.5f;
        public AnimationCurve _shakeCurve;

        /// <summary>
        /// Seconds of shake left; while it is zero or less, Update leaves the camera where it is.
        /// </summary>
        private float _shakeTime = 0;
        private Vector3 _position = Vector3.zero;
        private GameObject _cameraMoveToTarget;

        private void Start()
        {
            _position = transform.position;
            _cameraMoveToTarget = new GameObject("Camera.fight.lowangle");
            _cameraMoveToTarget.SetActive(false);
        }

        /// <summary>
        /// PinchZoomPerspective calls this after a dolly move, so that a later shake does not snap
        /// the camera back to the old base.
        /// </summary>
        public void SetPosition()
        {
            _position = transform.position;
        }

        public void ForceNewPositionAndRotation(MathExtension.int2 position)
        {
            transform.position = _position + _offset;
        }

        public void RegisterPlayerCallbacks(Player player)
        {
            player.HandleHitpointsChanged += OnHitpointsChanged;
        }

        /// <summary>
        /// Only a negative delta starts a shake, and it restarts the timer at the full duration.
        /// </summary>
        private void OnHitpointsChanged(Character character, int delta, int changed)
        {
            if (delta < 0)
            {
                _shakeTime = _shakeDuration;
            }
        }
        
        //Call to make camera shake
        public void ShakeCamera()
        {
            //Begin camera shake
            _shakeTime = Mathf.Max(_shakeTime, _shakeDuration);
        }

        void Update()
        {
            //Camera shake
            if (_shakeTime > 0)
            {
                _shakeTime -= Time.deltaTime;

                // Falls from 1 to 0 as the shake runs, so the curve is read from its end back to
                // its start: with a duration of 0.5, lerp is 0.8 after 0.1 seconds.
                float lerp = _shakeTime / _shakeDuration;

                float amount = _shakeAmount * _shakeCurve.Evaluate(lerp);

                // Each frame jitters around the stored base position, so the shake never drifts.
                // Its last frame puts the camera back on the base position.
                transform.position = _position + _offset + (UnityEngine.Random.insideUnitSphere * (_shakeTime > 0 ? amount : 0f));
            }
        }
    }
}
