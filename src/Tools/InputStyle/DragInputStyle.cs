/*
 * Drag steering: a tap on the character's own tile queues that tile for pickup. A pan steers
 * toward the pointer's map position through FindDeltaPosition and is reported as Click with the
 * start flag kept.
 */
using Common;
using Core;
using MathExtension;
using Tools.Input;
using UnityEngine;
using View;

namespace Tools.InputStyle
{
	public class DragInputStyle : AbstractSteerInputStyle
	{
		
		public override InputGesture GetGesture(int2 positionOnMap)
		{
			InputGesture gesture = _input.GetInputGesture(positionOnMap);
			InputGesture flagStart = gesture & InputGesture.Start;
			gesture &= InputGesture.Mask;

			_clickPosition = GetWorldToMapPosition();
			if (flagStart == InputGesture.Start) {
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
				Vector2 delta = new Vector2(positionOnMap.x,positionOnMap.y);
				delta = ModelToView.GetVector2MapPosition(_input.CurrentWorldPos) - delta;
				// Dividing by the larger component gives a Chebyshev unit vector: a pointer offset
				// of (3, 1.5) becomes (1, 0.5), and because thresholds are strict the first x step
				// comes on the second pan update.
				float dLen = Mathf.Max(Mathf.Abs(delta.x),Mathf.Abs(delta.y));
				if (dLen != 0) {
					delta /= dLen;
					_pickUp = false;
					FindDeltaPosition(positionOnMap,delta);
					return InputGesture.Click | flagStart;
				}
			}
			return gesture | flagStart;
		}
	}
}
