/*
 * Shows an ice block on a frozen dungeon character and melts it as the character ages. InitEffect
 * attaches it to the victim's view and reads the remaining freeze rounds. Update counts down once
 * per change of the character's _age and swaps texture frames. At zero the character returns to
 * idle and the block moves back to its original parent so the puddle stays put; two age changes
 * later it stops and reports finish, while a defeated character destroys it at once.
 */
using UnityEngine;
using Model.RPG.Characters.Effects;
using View.Camera;

using Model.Dungeon;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;
using Core;

namespace View.VisualEffects.FreezeEffects {
    public class FreezeEffectIceBlock : VisualEffect {
        DungeonCharacter _myCharacter;
        int _lastAge;
        int _countdown;
        Transform _parentForPoddle;

        public override void InitEffect(DungeonCharacterAdapter agent, DungeonCharacterAdapter victim, DungeonFloorAdapter floor) {
            // Without a victim, the agent itself is the one frozen.
            if (victim == null) victim = agent;

            // Keeps the original parent to return to when the block turns into a puddle.
            _parentForPoddle = transform.parent;

            // Attached to the victim first, so a block that melts at once leaves from there.
            transform.parent = victim.GetDungeonView.transform;
            transform.position = victim.GetDungeonView.transform.position;
            SetCharacterView(victim);

            gameObject.SetActive(false);
        }

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback) {
            SetEffectFinishCallback(onEffectFinishCallback);
            gameObject.SetActive(true);
        }

        public override void StopEffect() {
            ForceStopEffect();
        }

        public override void ForceStopEffect() {
            gameObject.SetActive(false);
            GameObject.Destroy (gameObject);
        }

        public void SetCharacterView(DungeonCharacterAdapter dcAdapter) {
            _myCharacter = dcAdapter.GetDungeonCharacter;
            // Snapshot of _age; Update treats each change as one elapsed round.
            _lastAge = _myCharacter._age;

            if (_myCharacter._character._effects.HasEffect("freeze")) {
                CharacterEffectFreeze freezeEffect = (CharacterEffectFreeze)_myCharacter._character._effects.GetEffect("freeze");
                _countdown = freezeEffect._roundCountdown;
            } else {
                // A countdown of 0 makes UpdateTextureOffset show the puddle frame straight away.
                _countdown = 0;
            }

            UpdateTextureOffset();
        }

        void Update() {
            // A defeated character removes the block without calling the finish callback.
            if (_myCharacter._character.IsDefeated()) {
                gameObject.SetActive(false);
                GameObject.Destroy(gameObject);
                return;
            }

            if (_lastAge != _myCharacter._age) {
                _lastAge = _myCharacter._age;
                // Example with two freeze rounds: 2 to 1 shows the cracked frame, 0 shows the
                // puddle and idles the character, -1 changes nothing, and -2 stops the effect.
                _countdown--;
                UpdateTextureOffset();

                if (_countdown == 0) {
                    DungeonFloorAdapter floor = Game.Instance.GetFloorAdapter;
                    DungeonCharacterAdapter cView = floor.GetCharacterAdapter(_myCharacter._character);
                    cView.GetDungeonView.PlayIdle();
                }
                else if (_countdown < -1) {
                    StopEffect();
                    CallEffectFinishMethod();
                }
            }
        }

        void UpdateTextureOffset()
        {
            switch(_countdown)
            {
                case 1:
                    renderer.material.mainTextureOffset = new Vector2(0.5f, 0.0f);
                    break;
                case 0:
                    renderer.material.mainTextureOffset = new Vector2(0.0f, 0.5f);
                    // Stores the world-space offset from the original parent in the Billboard's
                    // _basePosition before reparenting, so the puddle stays where the character
                    // was.
                    Vector3 currentPos = transform.parent.position - _parentForPoddle.position;
                    GetComponent<Billboard>()._basePosition = currentPos;
                    transform.parent = _parentForPoddle;
                    break;
            }
        }
    }
}
