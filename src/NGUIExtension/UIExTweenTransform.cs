using UnityEngine;

namespace NGUIExtension {
	//
	// UIExTweenTransform
	// Move from one anchor to another.
	//
	[RequireComponent(typeof(TweenTransform))]
	public class UIExTweenTransform : MonoBehaviour {

		/// <summary>
		/// These anchors only hold the references; the required TweenTransform does the movement.
		/// </summary>
		public GameObject FromAnchor;
		public GameObject ToAnchor;
	}
}
