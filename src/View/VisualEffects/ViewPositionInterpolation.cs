using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;

namespace View.VisualEffects
{
    /// <summary>
    /// A projectile: moves from the start to the target at _unitsPerSecond, facing its way, and
    /// finishes when it arrives.
    /// </summary>
    public class ViewPositionInterpolation : VisualEffect
    {
        public float _unitsPerSecond = 10.0f;
        public float _height = 0.5f;

        private Vector3 _from;
        private Vector3 _to;

        //-------------------------------------------------------------------------------------------

        public override void InitEffect(DungeonCharacterAdapter from, DungeonCharacterAdapter to, DungeonFloorAdapter floor)
        {
            if (to == null)
            {
                to = from;
            }
            InitEffect(from.Position, to.Position);
        }

        public override void InitEffect(int2 from, int2 to)
        {
            _from = ModelToView.GetVector3(from, _height);
            _to = ModelToView.GetVector3(to, _height);
            transform.position = _from;
            if (_to != _from)
            {
                transform.LookAt(_to);
            }
            gameObject.SetActive(false);
        }

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            base.StartEffect(onEffectFinishCallback);
            // The flight lasts as long as the way takes; a speed of 0 or less arrives at once.
            _lifeTime = (_unitsPerSecond > 0f) ? Vector3.Distance(_from, _to) / _unitsPerSecond : 0f;
        }

        protected override void UpdateEffect()
        {
            transform.position = Vector3.MoveTowards(transform.position, _to, _unitsPerSecond * Time.deltaTime);
        }
    }
}
