/*
 * Plays a list of child visual effects one after another as a single freeze effect. InitEffect can
 * first clone a template ice block under this object into a chosen slot of the list. It then
 * initialises every entry and has the target's dungeon view play its freeze. StartEffect begins a
 * chain in which each child's finish callback triggers StartNextEffect. That chain starts the next
 * child or, once past the end, reports the whole sequence as finished. ForceStopEffect force-stops
 * the children and destroys every child GameObject of this object.
 */
using Adapter.Characters;
using Adapter.Floors;
using UnityEngine;
using System.Collections.Generic;

namespace View.VisualEffects.FreezeEffects
{
    public class FreezeEffectSequence : VisualEffect
    {
        public VisualEffect[] _effects;
        public VisualEffect _masterFreezeEffectIceBlock;
        /// <summary>
        /// -1 turns cloning off; any other value must be a valid index into _effects.
        /// </summary>
        public int _masterFreezeEffectIceBlockIndex = -1;
        /// <summary>
        /// Index of the child currently playing, shared by StartEffect and StartNextEffect.
        /// </summary>
        private int _currentIndex;

        //-------------------------------------------------------------------------------------------

        public override void InitEffect(DungeonCharacterAdapter from, DungeonCharacterAdapter to,
            DungeonFloorAdapter floor)
        {
            if (_masterFreezeEffectIceBlock != null && _masterFreezeEffectIceBlockIndex >= 0)
            {
                // The clone is parented here, so ForceStopEffect's child destruction removes it,
                // and the slot then refers to the clone's component instead of the template.
                var go = (GameObject) Object.Instantiate(_masterFreezeEffectIceBlock.gameObject);
                go.transform.parent = transform;
                _effects[_masterFreezeEffectIceBlockIndex] = go.GetComponent<VisualEffect>();
            }

            foreach (VisualEffect effect in _effects)
            {
                effect.InitEffect(from, to, floor);
            }

            // The freeze view starts at init time, before StartEffect runs.
            to.GetDungeonView.PlayFreeze ();
        }

        //-------------------------------------------------------------------------------------------

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            // Starts at -1 so the first StartNextEffect moves to index 0. With an empty array this
            // finishes at once, so the callback is set first.
            _currentIndex = -1;
            SetEffectFinishCallback(onEffectFinishCallback);
            StartNextEffect();
            gameObject.SetActive(true);
        }

        //-------------------------------------------------------------------------------------------

        public override void StopEffect()
        {
            foreach (VisualEffect effect in _effects)
            {
                effect.StopEffect();
            }
        }

        //-------------------------------------------------------------------------------------------

        public override void ForceStopEffect()
        {
            foreach (VisualEffect effect in _effects)
            {
                if (effect != null)
                {
                    effect.ForceStopEffect();
                }
            }

            // Destroys every direct child, including any ice block clone made by InitEffect.
            var list = new List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
            {
                list.Add(transform.GetChild(i).gameObject);
            }

            foreach (GameObject go in list)
            {
                Destroy(go);
            }
        }

        //-------------------------------------------------------------------------------------------

        public override void RegisterEffect(string name, DungeonCharacterAdapter from, DungeonCharacterAdapter to)
        {
        }

        //-------------------------------------------------------------------------------------------

        public void OnFinishEffectCallback(VisualEffect ignored)
        {
            // The finished effect is ignored, so playback order depends only on the index.
            StartNextEffect();
        }

        //-------------------------------------------------------------------------------------------

        public void StartNextEffect()
        {
            // With three effects, calls start indices 0, 1 and 2, and the fourth call reaches 3
            // and reports the sequence finished.
            _currentIndex++;
            if (_currentIndex < _effects.Length)
            {
                _effects[_currentIndex].StartEffect(OnFinishEffectCallback);
            }
            else
            {
                CallEffectFinishMethod();
            }
        }
    }
}
