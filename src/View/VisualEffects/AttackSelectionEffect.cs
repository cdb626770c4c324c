/*
 * Shows an attack-selection marker at an enemy or a tile by flipping through quarters of a 2×2
 * texture sheet. It runs _maxCycles passes over _maxIcons frames, then holds _finishIconIndex
 * until _duration runs out and the object hides itself. InitEffect places it hidden, and
 * StartEffect resets the timers and shows it.
 */
using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;

namespace View.VisualEffects
{
    public class AttackSelectionEffect : VisualEffect
    {
        public float  _duration = 0.5f;
        public float  _iconChangeDuration = 0.1f;
        public int    _maxIcons = 3;
        public int _finishIconIndex = 0;
        public int    _maxCycles = 1;

        float  _time = 0.5f;
        float   _counterChangeTime = 0.1f;
        int     _counter = 0;
        int     _cycles = 0;
        
        public override void InitEffect(DungeonCharacterAdapter ignored, DungeonCharacterAdapter enemy, DungeonFloorAdapter floor)
        {
            transform.position = enemy.GetDungeonView.transform.position;
            gameObject.SetActive(false);
        }
        
        public override void InitEffect(int2 position, int2 ignored)
        {
            transform.position = ModelToView.GetVector3(position);
            gameObject.SetActive(false);
        }

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            SetEffectFinishCallback(onEffectFinishCallback);
            gameObject.SetActive(true);

            _cycles = _maxCycles;
            _counter = 0;
            _time = _duration;
            _counterChangeTime = _iconChangeDuration;
            
            UpdateTextureOffset();
        }

        public override void StopEffect()
        {
            ForceStopEffect();
        }

        public override void ForceStopEffect()
        {
            gameObject.SetActive(false);
        }

        void Update()
        {
            _time -= Time.deltaTime;
            _counterChangeTime -= Time.deltaTime;

            if(_counterChangeTime < 0)
            {
                // Catches up on icon steps missed in a long frame. For example, a 0.25 s frame
                // with 0.1 s steps leaves -0.15 and advances the counter twice.
                while(_counterChangeTime < 0)
                {
                    _counterChangeTime += _iconChangeDuration;
                    _counter++;
                }
                UpdateTextureOffset();
            }

            if(_time < 0)
            {
                // Hides the object without invoking the finish callback here.
                gameObject.SetActive(false);
            }
        }

        void UpdateTextureOffset()
        {
            // With the defaults (3 icons, 1 cycle), the counter shows 0, 1 and 2. On reaching 3
            // the cycle count drops to 0, and from then on every update pins the counter to
            // _finishIconIndex.
            if(_cycles > 0 && _counter >= _maxIcons)
            {
                _cycles--;
                _counter = 0;
            }

            if(_cycles == 0)
            {
                _counter = _finishIconIndex;
            }

            switch(_counter)
            {
                case 0:
                    renderer.material.mainTextureOffset = new Vector2(0.0f, 0.0f);
                    break;
                case 1:
                    renderer.material.mainTextureOffset = new Vector2(0.5f, 0.0f);
                    break;
                case 2:
                    renderer.material.mainTextureOffset = new Vector2(0.0f, 0.5f);
                    break;
                case 3:
                    renderer.material.mainTextureOffset = new Vector2(0.5f, 0.5f);
                    break;
            }
        }

    }
}
