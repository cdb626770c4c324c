using System.Collections;
using UnityEngine;

namespace Tools
{
	// Keeps track of a single running coroutine.
	public class Coroutine {
		// Coroutine
		private System.Collections.IEnumerator _routine = null;


		//
		// start and stop
		//
		public void StartCoroutine(MonoBehaviour behaviour, System.Collections.IEnumerator routine) {
			// Any routine started earlier through this object is stopped first, so at most one
			// runs.
			this.StopCoroutine(behaviour);
			this._routine = routine;
			behaviour.StartCoroutine(routine);
		}
		public void StopCoroutine(MonoBehaviour behaviour) {
			if (_routine != null) {
				// Must be the same behaviour the routine was started on.
				behaviour.StopCoroutine(_routine);
				_routine = null;
			}
		}
	}
}
