using UnityEngine;

namespace View.VisualEffects
{
    /// <summary>
    /// Turns its object around the up axis, _speed turns per second (negative turns the other
    /// way). Characters' star rings carry one, so it also marks where the stars hang.
    /// </summary>
    public class Rotate : MonoBehaviour
    {
        public float _speed = 1.0f;

        void Update()
        {
            transform.Rotate(0f, _speed * 360.0f * Time.deltaTime, 0f);
        }
    }
}
