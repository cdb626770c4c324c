using System;

using UnityEngine;

namespace NGUIExtension {
	using VoidVoidAction = System.Action;

    //
    // UITweenRestart
    //
	public class UIExAbstractTweenRestart : MonoBehaviour {

		protected UITweener[] __tweeners = null;

		//
		// Calc max duration
		//
		private float _maxDuration = -1f;
		/// <summary>
		/// Stays -1 until CalcMaxDuration has run.
		/// </summary>
		public float GetMaxDuration { get{ return _maxDuration; } }
		protected void CalcMaxDuration() {
			// Computed only once; tweeners changed later do not update the stored maximum.
			if( _maxDuration < 0f ) {
				_maxDuration = 0f;
				foreach( var tweener in __tweeners ) {
					if( _maxDuration < tweener.duration ) {
						_maxDuration = tweener.duration;
					}
				} 
			}
		}

		//
		// OnEnable, restart again
		//
		void OnEnable() {
			Restart();
		}
		
		//
		// Restart
		//
		public void Restart() {
			
			// Rewinding first makes each restart play from the beginning instead of from where the
			// tween stopped.
			Reset();

			foreach( var tweener in __tweeners ) {
				tweener.enabled = true;
				tweener.PlayForward();
			}
		}
		
		//
		// Reset : Reset only the tweeners
		//
		public void Reset() {
			// The editor also sends Reset when the component is added, before Awake sets the tweeners.
			if( __tweeners == null ) {
				return;
			}
			foreach( var tweener in __tweeners ) {
				tweener.ResetToBeginning();
			}
		}

		public void Reverse() {
			foreach( var tweener in __tweeners ) {
				tweener.enabled = true;
				tweener.PlayReverse();
			}
		}
	}
}
