/*
 * Turns a two-finger pinch on a perspective camera into one of three moves, chosen by _ZoomType: a
 * field-of-view change, a move along _Direction, or half of each. _MinValue and _MaxValue bound
 * the field of view for Zoom and DollyZoom. For Dolly they bound the camera's position projected
 * onto _Direction. After a dolly step, a GameCamera on the same object stores the new position as
 * its base.
 */
using UnityEngine;
using Core;

namespace View.Camera
{
    public class PinchZoomPerspective : MonoBehaviour
    {
        public enum ZoomType
        {
            Zoom,
            Dolly,
            DollyZoom,
        };

        public ZoomType _ZoomType;
        public float _ZoomSpeed = 1.0f;
        public float _MinValue = 30.0f;
        public float _MaxValue = 179.0f;
        public Vector3 _Direction = Vector3.forward;

        void Update()
        {
            if (!this.camera.orthographic && Input.touchCount == 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // This uses the same sign as the orthographic pinch: spreading the fingers gives a
                // negative value.
                Zoom(prevTouchDeltaMag - touchDeltaMag);
            }
        }

        public void Zoom(float value)
        {
            if (!this.camera.orthographic)
            {
                switch (_ZoomType)
                {
                    case ZoomType.Zoom:
                        this.camera.fieldOfView += value * _ZoomSpeed;
                        this.camera.fieldOfView = Mathf.Clamp(this.camera.fieldOfView, _MinValue, _MaxValue);
                        break;

                    case ZoomType.Dolly:
                        // Dolly moves the camera only while the current game state is the explore
                        // state.
                        if ((Game.Instance._gameStateStack.GetCurrentGameState == Game.Instance._gameStates.Explore))
                        {
                            Vector3 newPosition = this.transform.camera.transform.position + _Direction * value * _ZoomSpeed;
                            // Projects the new position onto the direction: at (0,0,40) with a
                            // forward direction this gives 40. A step landing outside the range is
                            // dropped whole, not clamped.
                            float angle = Vector3.Dot(newPosition, _Direction.normalized);
                            if (angle >= _MinValue && angle <= _MaxValue)
                            {
                                this.transform.camera.transform.position = newPosition;
                                GameCamera gameCamera = GetComponent<GameCamera>();
                                if (gameCamera != null)
                                {
                                    gameCamera.SetPosition();
                                }
                            }
                        }
                        break;

                    case ZoomType.DollyZoom:
                        // Half the step moves the camera and half goes to the field of view. Only
                        // the field of view is clamped; the position has no bound here.
                        this.transform.camera.transform.position = this.transform.camera.transform.position + 0.5f * _Direction * value * _ZoomSpeed;
                        this.camera.fieldOfView += 0.5f * value * _ZoomSpeed;
                        this.camera.fieldOfView = Mathf.Clamp(this.camera.fieldOfView, _MinValue, _MaxValue);
                        break;
                }
            }
        }
    }
}
