/*
 * Restarts a tween set chosen in the inspector. Awake hands _tweeners to the base class and
 * computes the longest duration. OnEnable replays the tweens, and OnDisable switches each one off.
 */
using System;



using UnityEngine;

namespace NGUIExtension {
	using VoidVoidAction = System.Action;

	//
	// UITweenRestart
	//
	public class UIExTweenSetRestart : UIExAbstractTweenRestart {
		public UITweener[] _tweeners;

		void Awake() {
			__tweeners = this._tweeners;
			CalcMaxDuration();
		}
		
		//
		// OnEnable, restart again
		//
		void OnEnable() {
			Restart();
		}

		//
		// Disable
		//
		void OnDisable() {
			foreach( var tweener in _tweeners ) {
				tweener.enabled = false;
			}
		}
	}
}
