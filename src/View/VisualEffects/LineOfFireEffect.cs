/*
 * Lays child objects along one grid line through the caster and ends after a fixed time.
 * InitEffect walks from the caster's tile backward, then forward along the configured direction.
 * Each walk goes at most _size steps while tiles are floor path. Children are placed on the tiles
 * in between, skipping the caster's own tile, and any unused children are hidden. StartEffect
 * enables Update, which adds frame time and calls the finish callback once _duration is reached.
 */
using Adapter.Characters;
using Adapter.Floors;
using UnityEngine;

namespace View.VisualEffects
{
    public class LineOfFireEffect : VisualEffect
    {
        public MathExtension.int2.DirectionName _direction;
        public float _unitsPerSecond = 5;
        public Vector3 _offset = Vector3.zero;

        private float _t;

        /// <summary>
        /// Seconds the effect lasts, compared against the time accumulated in _t.
        /// </summary>
        private float _duration = 1;
        private ViewPositionInterpolation[] _vpiEffects = new ViewPositionInterpolation[0];
        /// <summary>
        /// Maximum number of steps walked on each side of the caster; set through Size.
        /// </summary>
        private int _size = 14;

        //-------------------------------------------------------------------------------------------

        public int Size
        {
            set { _size = value; }
        }

        //-------------------------------------------------------------------------------------------

        public override void InitEffect(DungeonCharacterAdapter fromCharacter, DungeonCharacterAdapter toCharacter,
            DungeonFloorAdapter floor)
        {
            _t = 0;

            MathExtension.int2 direction = MathExtension.int2.GetDirection(_direction);

            MathExtension.int2 startIndex = fromCharacter.Position;
            int enumeratedIndex = 0;
            // Example with the caster at x=5, direction (1,0) and path tiles 2 to 8: this stops at
            // 1, and the next step moves start back to 2.
            while (enumeratedIndex < _size && floor._dungeonFloor.IsFloorPathAt(startIndex))
            {
                enumeratedIndex++;
                startIndex -= direction;
            }

            startIndex += direction;

            // The forward walk in the same example stops at 9, which is an exclusive end, so tiles
            // 2 to 8 are covered.
            MathExtension.int2 endIndex = fromCharacter.Position;
            enumeratedIndex = 0;
            while (enumeratedIndex < _size && floor._dungeonFloor.IsFloorPathAt(endIndex))
            {
                enumeratedIndex++;
                endIndex += direction;
            }

            MathExtension.int2 t = startIndex;

            int childCount = transform.childCount;
            int i = 0;
            // Stops when either the children or the tiles run out, and i still advances on the
            // caster's tile.
            while (i != childCount && t != endIndex)
            {
                if (t != fromCharacter.Position)
                {
                    Transform trans = transform.GetChild(i);
                    trans.localPosition = ModelToView.GetVector3(t) + _offset;
                    trans.gameObject.SetActive(true);
                }

                t += direction;
                i++;
            }

            // Hides the children left over when the line is shorter than the child count.
            for (; i != childCount; i++)
            {
                var trans = transform.GetChild(i);
                trans.gameObject.SetActive(false);
            }
        }

        //-------------------------------------------------------------------------------------------

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            enabled = true;
            foreach (ViewPositionInterpolation vpi in _vpiEffects)
            {
                vpi.StartEffect(null);
            }

            SetEffectFinishCallback(onEffectFinishCallback);
            gameObject.SetActive(true);
        }

        //-------------------------------------------------------------------------------------------

        public override void StopEffect()
        {
            // Disabling the component stops Update, so time stops accumulating.
            enabled = false;
        }

        //-------------------------------------------------------------------------------------------

        public override void ForceStopEffect()
        {
            gameObject.SetActive(false);
        }

        //-------------------------------------------------------------------------------------------

        private void Update()
        {
            _t += Time.deltaTime;

            // _t is reset only in InitEffect, so every run needs a fresh InitEffect.
            if (_t >= _duration)
            {
                CallEffectFinishMethod();
                return;
            }
        }
    }
}
