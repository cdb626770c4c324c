using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;
using Model.RPG.Characters;

namespace View.VisualEffects
{
    /// <summary>
    /// Fire drops falling one after another, each on its hit position. When a drop lands, the
    /// character standing there (not the caster) loses the drop's damage. The children are the
    /// drops; without children _numDrops drops fall unseen.
    /// </summary>
    public class RainFireEffect : VisualEffect
    {
        [System.Serializable]
        public struct PositionDamage
        {
            public int2 position;
            public int damage;
        }

        public float _height = 6.0f;        // drops start this high above their tile
        public float _fallTime = 0.4f;      // seconds a drop falls
        public float _dropDelay = 0.15f;    // seconds between two drops
        public int _numDrops = 8;
        public float _directionVar = 1.0f;  // sideways drift of a drop's start, in tiles
        public PositionDamage[] _hitPositions = new PositionDamage[0];

        private Transform[] _drops = new Transform[0];
        private Vector3[] _dropStarts = new Vector3[0];
        private bool[] _landed = new bool[0];
        private Character _agent;

        //-------------------------------------------------------------------------------------------

        /// <summary>
        /// Takes the children as drops and makes one hit position for each.
        /// </summary>
        public void InitChlidren()
        {
            _drops = new Transform[transform.childCount];
            for (int i = 0; i < _drops.Length; i++)
            {
                _drops[i] = transform.GetChild(i);
            }
            int count = (_drops.Length > 0) ? _drops.Length : _numDrops;
            if (_hitPositions == null || _hitPositions.Length != count)
            {
                _hitPositions = new PositionDamage[count];
            }
        }

        public override void InitEffect(DungeonCharacterAdapter from, DungeonCharacterAdapter to, DungeonFloorAdapter floor)
        {
            _agent = (from != null) ? from.GetCharacter : null;
            gameObject.SetActive(false);
        }

        public override void InitEffect(int2 from, int2 to)
        {
            _agent = null;
            gameObject.SetActive(false);
        }

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            int count = _hitPositions.Length;
            _landed = new bool[count];
            _dropStarts = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                Vector2 drift = Random.insideUnitCircle * _directionVar;
                _dropStarts[i] = ModelToView.GetVector3(_hitPositions[i].position, _height) + new Vector3(drift.x, 0f, drift.y);
                if (i < _drops.Length && _drops[i] != null)
                {
                    _drops[i].position = _dropStarts[i];
                    _drops[i].gameObject.SetActive(false);
                }
            }
            base.StartEffect(onEffectFinishCallback);
            _lifeTime = Mathf.Max(0, count - 1) * _dropDelay + _fallTime;
        }

        public override void ForceStopEffect()
        {
            // Drops still in the air land at once, so their damage is not lost.
            LandDrops(float.MaxValue);
            base.ForceStopEffect();
        }

        //-------------------------------------------------------------------------------------------

        protected override void UpdateEffect()
        {
            LandDrops(_time);
        }

        private void LandDrops(float time)
        {
            for (int i = 0; i < _landed.Length; i++)
            {
                if (_landed[i])
                {
                    continue;
                }
                float fall = (time - i * _dropDelay) / _fallTime;
                Transform drop = (i < _drops.Length) ? _drops[i] : null;
                if (fall < 0f)
                {
                    continue;
                }
                if (fall < 1f)
                {
                    if (drop != null)
                    {
                        drop.gameObject.SetActive(true);
                        drop.position = Vector3.Lerp(_dropStarts[i], ModelToView.GetVector3(_hitPositions[i].position), fall);
                    }
                    continue;
                }
                _landed[i] = true;
                if (drop != null)
                {
                    drop.gameObject.SetActive(false);
                }
                HitPosition(_hitPositions[i]);
            }
        }

        private void HitPosition(PositionDamage pd)
        {
            if (pd.damage <= 0)
            {
                return;
            }
            DungeonCharacter victim = Core.Game.Instance.GetDungeonFloor.GetCharacterAtPosition(pd.position);
            if (victim == null || victim._character == _agent || victim._character.IsDefeated())
            {
                return;
            }
            victim._character.Hitpoints.Add(-pd.damage);
            if (_agent != null)
            {
                // memorize aggro, and the kill if it was one
                _agent.SetEnemyDead(victim._character);
            }
        }
    }
}
