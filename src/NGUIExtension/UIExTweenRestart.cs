using System;
using System.Collections.Generic;

using UnityEngine;

namespace NGUIExtension {
	using VoidVoidAction = System.Action;

	//
	// UITweenRestart
	//
	public class UIExTweenRestart : UIExAbstractTweenRestart {
		public bool _includeHiddenTweens = false;

		void Awake() {
			// Tweeners assigned beforehand are kept; children are searched only when none are set.
			if( __tweeners == null || __tweeners.Length == 0 ) {
				// find all tweeners in sub objects
				var tweeners = GetComponentsInChildren<UITweener>( _includeHiddenTweens );
				// reduce to enabled objects
				var tweenerList = new List<UITweener>();
				foreach( var tweener in tweeners ) {
					// Tweeners disabled at Awake are left out and are never restarted by this
					// component.
					if( tweener.isActiveAndEnabled ) {
						tweenerList.Add( tweener );
					}
				}
				
				// store back list
				__tweeners = tweenerList.ToArray();
			}
			CalcMaxDuration();
		}
		
		//
		// OnEnable, restart again
		//
		void OnEnable() {
			Restart();
		}
	}
}
