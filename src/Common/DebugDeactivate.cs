/*
 * Deactivates its own game object in Start, so it is hidden once play begins.
 */
using UnityEngine;

namespace Common {
	public class DebugDeactivate : MonoBehaviour {
		private void Start() {
			gameObject.SetActive(false);
		}

		private void Update() {}
	}
}
