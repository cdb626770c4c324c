using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;

namespace View.VisualEffects
{
    /// <summary>
    /// A ring of fire around the caster that grows during _lifeTime until it covers the skill's
    /// square, _distance tiles to each side.
    /// </summary>
    public class RingOfFireEffect : VisualEffect
    {
        public int _distance = 1;

        private Vector3 _baseScale = Vector3.one;
        private bool _hasBaseScale;

        public override void InitEffect(DungeonCharacterAdapter from, DungeonCharacterAdapter to, DungeonFloorAdapter floor)
        {
            // Centred on the caster, whatever the target.
            base.InitEffect(from, from != null ? from : to, floor);
            if (!_hasBaseScale)
            {
                _baseScale = transform.localScale;
                _hasBaseScale = true;
            }
            transform.localScale = Vector3.zero;
        }

        protected override void UpdateEffect()
        {
            float t = (_lifeTime > 0f) ? Mathf.Clamp01(_time / _lifeTime) : 1f;
            transform.localScale = _baseScale * ((2 * _distance + 1) * t);
        }
    }
}
