/*
 * Joystick-style steering: the pan offset is measured from where the gesture began on screen, so
 * holding the pointer away adds the same offset to the step accumulator on each update. A tap on
 * the character's own tile queues a pickup.
 */
using Common;
using Core;
using MathExtension;
using Tools.Input;
using UnityEngine;
using View;

namespace Tools.InputStyle
{
	public class SteerInputStyle : AbstractSteerInputStyle
	{
		

		protected Vector2 _startScreenPos;

		public override InputGesture GetGesture(int2 positionOnMap)
		{
			InputGesture gesture = _input.GetInputGesture(positionOnMap);
			InputGesture flagStart = gesture & InputGesture.Start;
			gesture &= InputGesture.Mask;

			_clickPosition = GetWorldToMapPosition();
			if (flagStart == InputGesture.Start) {
				_startScreenPos = _input.CurrentScreenPos;
				_incDelta = Vector3.zero;
			}
			if (gesture == InputGesture.Click) {
				// idle (no movement) at position to encourage pickup 
				if (_clickPosition == positionOnMap) {
					_walkpath.Clear();
					_walkpath.Add(positionOnMap);
					_pickUp = true;
					return InputGesture.Click | flagStart;
				}
			}
			else if (gesture == InputGesture.Pan) {
				// Scaling by 0.1 means a converted offset of 5 adds 0.5 per update, so with the
				// strict threshold the first step comes on the third update.
				Vector3 delta = 0.1f * (_input.CurrentWorldPos - AbstractInput.ScreenToGamePoint(_startScreenPos));
				_pickUp = false;
				FindDeltaPosition(positionOnMap,ModelToView.GetVector2MapPosition(delta));
				return InputGesture.Click | flagStart;
			}
			return gesture | flagStart;
		}
	}
}
