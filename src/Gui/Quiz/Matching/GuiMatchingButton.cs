/*
 * Adds an inspector-hidden side flag and index to a quiz button.
 */
using UnityEngine;


namespace Gui.Quiz.Matching
{
	public class GuiMatchingButton : GuiQuizButton {
		[HideInInspector]
		public bool	_left;
		[HideInInspector]
		public int	_buttonIndex;
	}
}
