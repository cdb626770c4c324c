using UnityEngine;
using Adapter.Characters;
using Adapter.Floors;
using MathExtension;

namespace View.VisualEffects
{
    /// <summary>
    /// Called once when an effect is over, whether its time ran out or it was stopped.
    /// </summary>
    public delegate void VoidVisualEffect(VisualEffect effect);

    /// <summary>
    /// Base of every visual effect the pool starts. InitEffect places the effect and hides it,
    /// StartEffect shows it for _lifeTime seconds and then calls the finish callback once. Stopping
    /// or deactivating a running effect calls the callback too, so no caller is left waiting.
    /// Subclasses may run their own Update and call CallEffectFinishMethod themselves.
    /// </summary>
    public class VisualEffect : MonoBehaviour
    {
        public float _lifeTime = 1.0f;

        protected float _time;
        protected bool _running;
        private VoidVisualEffect _onEffectFinish;

        //-------------------------------------------------------------------------------------------

        public virtual void InitEffect(DungeonCharacterAdapter from, DungeonCharacterAdapter to, DungeonFloorAdapter floor)
        {
            // A null target falls back to the agent, so self effects need only one adapter.
            DungeonCharacterAdapter at = (to != null) ? to : from;
            if (at != null && at.GetDungeonView != null)
            {
                transform.position = at.GetDungeonView.transform.position;
            }
            gameObject.SetActive(false);
        }

        public virtual void InitEffect(int2 from, int2 to)
        {
            transform.position = ModelToView.GetVector3(to);
            gameObject.SetActive(false);
        }

        public virtual void StartEffect(VoidVisualEffect onEffectFinishCallback)
        {
            SetEffectFinishCallback(onEffectFinishCallback);
            _time = 0f;
            _running = true;
            enabled = true;
            gameObject.SetActive(true);
        }

        public virtual void StopEffect()
        {
            ForceStopEffect();
        }

        public virtual void ForceStopEffect()
        {
            FinishEffect();
        }

        /// <summary>
        /// The agent keeps its running effects, stops them on its next round and force-stops them
        /// when it leaves the floor.
        /// </summary>
        public virtual void RegisterEffect(string name, DungeonCharacterAdapter from, DungeonCharacterAdapter to)
        {
            if (from != null)
            {
                from.AddActiveVFX(name, this);
            }
        }

        //-------------------------------------------------------------------------------------------

        /// <summary>
        /// A callback still pending from an earlier run is called first: a restarted effect ends
        /// its earlier run.
        /// </summary>
        protected void SetEffectFinishCallback(VoidVisualEffect onEffectFinishCallback)
        {
            VoidVisualEffect pending = _onEffectFinish;
            _onEffectFinish = onEffectFinishCallback;
            if (pending != null)
            {
                pending(this);
            }
        }

        /// <summary>
        /// Calls the callback at most once per start; later calls do nothing.
        /// </summary>
        protected void CallEffectFinishMethod()
        {
            VoidVisualEffect callback = _onEffectFinish;
            _onEffectFinish = null;
            if (callback != null)
            {
                callback(this);
            }
        }

        /// <summary>
        /// Called every frame while the base timer runs; _time is the time since the start.
        /// </summary>
        protected virtual void UpdateEffect()
        {
        }

        protected void FinishEffect()
        {
            _running = false;
            gameObject.SetActive(false);
            CallEffectFinishMethod();
        }

        //-------------------------------------------------------------------------------------------

        void Update()
        {
            if (!_running)
            {
                return;
            }
            _time += Time.deltaTime;
            UpdateEffect();
            if (_running && _time >= _lifeTime)
            {
                FinishEffect();
            }
        }

        void OnDisable()
        {
            // Hidden or disabled by its own object (not by a parent): the run is over.
            if (!gameObject.activeSelf || !enabled)
            {
                _running = false;
                CallEffectFinishMethod();
            }
        }
    }
}
