using UnityEngine;
using Core;

namespace View.Tools
{
	/// <summary>
	/// Layout switch. to switch the layout of a screen. 
	/// </summary>
	public class LayoutSwitch : MonoBehaviour
	{

		/// <summary>
		/// The children to switch active between.
		/// </summary>
		public GameObject[] _children; // add your children and give them your wanted layout.

		/// <summary>
		/// Sets the child.
		/// </summary>
		/// <param name="index">Index.</param>
		public void SetChild(int index)
		{
			// An out-of-range index changes nothing.
			if (index < 0 || index >= _children.Length)
			{
				return;
			}
			for (int i=0; i < _children.Length; i++) 
			{
				// Only the chosen child stays active.
				_children[i].SetActive(i == index);
			}
		}
	}
}
