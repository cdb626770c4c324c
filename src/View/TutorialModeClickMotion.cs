/*
 * Animates a hand toward a quiz's correct answer button and clicks it. GetCorrectAnswerPosition
 * stores the button and the target, and LateUpdate lerps the hand by the externally set
 * _tPosition. AnimationFinished clicks the button if it is still active, then deactivates this
 * object; if the button goes inactive mid-motion, LateUpdate finishes early.
 */
using UnityEngine;
using Gui.Quiz;
using Gui.Menu;
using Core;

namespace View
{
	public class TutorialModeClickMotion : MonoBehaviour {

		public float _tPosition;
		public Vector3 _fromPosition, _toPosition;
		public UISprite _swipeHand;
		public UISprite _swipeCircle;
		public Vector3 _delta;
		public GuiAbstractQuiz _quiz;
		public GuiUpgradeRaw _upgrade;
		private UIButton _button;

		public void GetCorrectAnswerPosition()
		{
			_button = _quiz.GetCorrectAnswerButton();
			_toPosition =  _button.transform.position;
			_swipeCircle.transform.position = _toPosition;
			_swipeCircle.MarkAsChanged ();
		}

		public void AnimationFinished()
		{
			if (_button.gameObject.activeInHierarchy)
			{
			_button.SendMessage("OnClick");
			}
			NGUITools.SetActive(gameObject, false);
		}

		void LateUpdate()
		{
			if (_tPosition >= 0.0f && _tPosition <= 1.0f)
	        {
				_swipeHand.transform.position = Vector3.Lerp (_fromPosition, _toPosition, _tPosition) + _delta;
				
				if(!_button.gameObject.activeInHierarchy)
				{
					AnimationFinished();
				}
			}
		}
	}
}
