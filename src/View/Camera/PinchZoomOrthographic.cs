/*
 * Turns a two-finger pinch into a change in the orthographic camera's size, kept between _MinValue
 * and _MaxValue; Zoom can also be called directly.
 */
using UnityEngine;

namespace View.Camera
{
    public class PinchZoomOrthographic : MonoBehaviour
    {
        public float _ZoomSpeed = 0.5f;
        public float _MinValue = 1.0f;
        public float _MaxValue = 179.0f;

        void Update()
        {
            if (this.camera.orthographic && Input.touchCount == 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // The value is the old finger distance minus the new one. Spreading the fingers
                // from 100 to 120 pixels gives -20, which at speed 0.5 shrinks the size by 10 and
                // zooms in.
                Zoom(prevTouchDeltaMag - touchDeltaMag);
            }
        }

        public void Zoom(float value)
        {
            if (this.camera.orthographic)
            {
                this.camera.orthographicSize += value * _ZoomSpeed;
                this.camera.orthographicSize = Mathf.Max(_MinValue, Mathf.Min(_MaxValue, this.camera.orthographicSize));
            }
        }
    }
}
