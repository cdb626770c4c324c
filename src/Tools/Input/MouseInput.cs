/*
 * Reads the left button as press, drag and release, telling a click from a pan by summing squared
 * world movement over the press. Without the left button, a middle-button drag and the scroll
 * wheel both report Zoom with a world direction.
 */
using UnityEngine;

namespace Tools.Input
{
	public class MouseInput : AbstractInput
	{
		private float _movementTotal;

		public override InputGesture GetInputGesture(MathExtension.int2 characterPos)
		{
			InputGesture inputGesture = InputGesture.Idle;
			if (UnityEngine.Input.GetMouseButtonDown(0))
			{
			    this._newScreenPos = _oldScreenPos = UnityEngine.Input.mousePosition;
				this._newWorldPos = (this._oldWorldPos = AbstractInput.ScreenToGamePoint(this._newScreenPos));
				inputGesture = InputGesture.Start;
			}
			// On the press frame GetMouseButton is also true, so the first result is Start | Pan
			// with a zero direction.
			bool mouseButtonUp = UnityEngine.Input.GetMouseButtonUp(0);
			if (mouseButtonUp)
			{
				inputGesture = InputGesture.End;
			}
			if (UnityEngine.Input.GetMouseButton(0) || mouseButtonUp)
			{
				this._oldScreenPos = this._newScreenPos;
				// The old world point is recomputed from the stored screen point with the current
				// camera rather than copied.
				this._oldWorldPos = AbstractInput.ScreenToGamePoint(this._oldScreenPos);
                this._newScreenPos = UnityEngine.Input.mousePosition;
				this._newWorldPos = AbstractInput.ScreenToGamePoint(this._newScreenPos);
				this._worldDirection = this._newWorldPos - this._oldWorldPos;
				this._movementTotal += this._worldDirection.sqrMagnitude;
				// Example: with threshold 0.05 and orthographic size 10, a release is a click
				// while the summed squared movement is at most 0.5; a Pan release keeps its total
				// until a frame without the left button clears it.
				if (mouseButtonUp && this._movementTotal <= AbstractInput.PanJitterThreshold * Camera.main.orthographicSize)
				{
					this._movementTotal = 0f;
					return inputGesture | InputGesture.Click;
				}
				return inputGesture | InputGesture.Pan;
			}
			else
			{
				this._movementTotal = 0f;
				if (UnityEngine.Input.GetMouseButtonDown(2))
				{
					this._newScreenPos = (this._oldScreenPos = UnityEngine.Input.mousePosition);
					this._newWorldPos = (this._oldWorldPos = AbstractInput.ScreenToGamePoint(this._newScreenPos));
					inputGesture = InputGesture.Start;
				}
				if (UnityEngine.Input.GetMouseButton(2))
				{
					this._oldScreenPos = this._newScreenPos;
					this._oldWorldPos = AbstractInput.ScreenToGamePoint(this._oldScreenPos);
					this._newScreenPos = UnityEngine.Input.mousePosition;
					this._newWorldPos = AbstractInput.ScreenToGamePoint(this._newScreenPos);
					this._worldDirection = this._newWorldPos - this._oldWorldPos;
					return inputGesture | InputGesture.Zoom;
				}
				float axis = UnityEngine.Input.GetAxis("Mouse ScrollWheel");
				if (axis != 0f)
				{
					this._worldDirection = Vector3.zero;
					// A scroll of 0.1 gives a direction of (0, -1, 0), and unlike the drag paths
					// no Start is added.
					this._worldDirection.y = -10f * axis;
					return InputGesture.Zoom;
				}
				return InputGesture.Idle;
			}
		}
	}
}
