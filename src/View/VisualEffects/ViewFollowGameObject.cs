using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;

namespace View.VisualEffects
{
    /// <summary>
    /// Particles that stay on a character (or stand alone in a panel, not started). The children are the
    /// emitters. While the particles loop the effect lasts; once the loop is switched off (or the
    /// effect stopped) they die out within _lifeTime and the effect finishes.
    /// </summary>
    public class ViewFollowGameObject : VisualEffect
    {
        public Vector3 _offset = Vector3.zero;

        private Transform _target;
        private GameObject[] _particles;
        private bool _loops = true;

        //-------------------------------------------------------------------------------------------

        public override void InitEffect(DungeonCharacterAdapter from, DungeonCharacterAdapter to, DungeonFloorAdapter floor)
        {
            // It stays with the agent (a heal's glow), the one that keeps it among its effects.
            DungeonCharacterAdapter followed = (from != null) ? from : to;
            _target = (followed != null && followed.GetDungeonView != null) ? followed.GetDungeonView.transform : null;
            Follow();
            gameObject.SetActive(false);
        }

        public override void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            base.StartEffect(onEffectFinishCallback);
            InitParticles();
            SetParticleLoops(true);
        }

        public override void StopEffect()
        {
            SetParticleLoops(false);
        }

        /// <summary>
        /// Finds the emitters, the children, once.
        /// </summary>
        public void InitParticles()
        {
            if (_particles != null)
            {
                return;
            }
            _particles = new GameObject[transform.childCount];
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i] = transform.GetChild(i).gameObject;
            }
        }

        /// <summary>
        /// Looping shows the emitters. Off, a running effect lets them die out; one that is not
        /// running hides them at once.
        /// </summary>
        public void SetParticleLoops(bool loops)
        {
            InitParticles();
            _loops = loops;
            if (loops || !_running)
            {
                foreach (GameObject particle in _particles)
                {
                    if (particle != null)
                    {
                        particle.SetActive(loops);
                    }
                }
            }
            if (!loops)
            {
                _time = 0f;
            }
        }

        //-------------------------------------------------------------------------------------------

        protected override void UpdateEffect()
        {
            if (_loops)
            {
                _time = 0f;
            }
        }

        void LateUpdate()
        {
            Follow();
        }

        void Follow()
        {
            if (_target != null)
            {
                transform.position = _target.position + _offset;
            }
        }
    }
}
