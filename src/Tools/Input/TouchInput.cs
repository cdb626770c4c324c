/*
 * Adds single-touch gestures on top of MouseInput. With no touches it defers to the mouse, and a
 * lone touch gives Start, Pan, and then a Click or Pan ending; once two fingers are down,
 * everything is Idle until all touches lift.
 */
using UnityEngine;

namespace Tools.Input
{
	public class TouchInput : MouseInput
	{
		/// <summary>
		/// Separate from MouseInput's private total, and it sums plain distances rather than
		/// squared ones.
		/// </summary>
		private float _movementTotal;
		private bool _lastTouchWasMultiTouch;

		public override InputGesture GetInputGesture(MathExtension.int2 characterPos)
		{
			if (UnityEngine.Input.touchCount >= 2)
			{
				this._lastTouchWasMultiTouch = true;
				return InputGesture.Idle;
			}
            if (UnityEngine.Input.touchCount == 0)
			{
				this._lastTouchWasMultiTouch = false;
				return base.GetInputGesture(characterPos);
			}
			// A single finger left over from a multi-touch stays Idle, because only zero touches
			// clear the flag.
			if (UnityEngine.Input.touchCount == 1 && !this._lastTouchWasMultiTouch)
			{
				Touch touch = UnityEngine.Input.GetTouch(0);
				switch (touch.phase)
				{
				case TouchPhase.Began:
					// A new touch starts its own movement total, whatever an earlier one left.
					this._movementTotal = 0f;
				    this._newScreenPos = this._oldScreenPos = touch.position;
					this._newWorldPos = AbstractInput.ScreenToGamePoint(this._newScreenPos);
					this._oldWorldPos = AbstractInput.ScreenToGamePoint(this._oldScreenPos);
					return InputGesture.Start;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					this._oldScreenPos = this._newScreenPos;
					this._oldWorldPos = AbstractInput.ScreenToGamePoint(this._oldScreenPos);
				    this._newScreenPos = touch.position;
					this._newWorldPos = AbstractInput.ScreenToGamePoint(this._newScreenPos);
					this._worldDirection = this._newWorldPos - this._oldWorldPos;
					this._movementTotal += this._worldDirection.magnitude;
					return InputGesture.Pan;
				case TouchPhase.Ended:
					if (this._movementTotal <= AbstractInput.PanJitterThreshold * Camera.main.orthographicSize)
					{
						this._movementTotal = 0f;
						return InputGesture.Click | InputGesture.End;
					}
					this._movementTotal = 0f;
					return InputGesture.Pan | InputGesture.End;
				// Other phases, such as Canceled, report Pan and leave the total for the next
				// Began to reset.
				default:
					return InputGesture.Pan;
				}
			}
			else
			{
				return InputGesture.Idle;
			}
		}
	}
}
