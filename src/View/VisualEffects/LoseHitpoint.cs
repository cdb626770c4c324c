using UnityEngine;

namespace View.VisualEffects
{
    /// <summary>
    /// One lost hit point: shows over a character, rises by _rise units during _lifeTime, then
    /// hides.
    /// </summary>
    public class LoseHitpoint : VisualEffect
    {
        public Vector3 _offset = new Vector3(0f, 1.0f, 0f);
        public float _rise = 1.0f;

        private Vector3 _start;

        public void InitEffect(Vector3 position)
        {
            _start = position + _offset;
            transform.position = _start;
            gameObject.SetActive(false);
        }

        public void StartEffect()
        {
            StartEffect(null);
        }

        protected override void UpdateEffect()
        {
            float t = (_lifeTime > 0f) ? Mathf.Clamp01(_time / _lifeTime) : 1f;
            transform.position = _start + Vector3.up * (_rise * t);
        }
    }
}
