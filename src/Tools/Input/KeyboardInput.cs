/*
 * Turns held movement keys into a one-step target next to the character. The new world position is
 * the character position moved one unit per held direction, and any held key reports Click on
 * every frame it stays down.
 */
using MathExtension;
using UnityEngine;

namespace Tools.Input
{
	public class KeyboardInput : AbstractInput
	{
		public override InputGesture GetInputGesture(int2 characterPos)
		{
			this._newWorldPos = (this._oldWorldPos = new Vector3(characterPos.x, characterPos.y));
			bool directionKeyHeld = false;
			// Keypad corner keys appear in two checks, so Keypad7 at (3,4) moves both left and up
			// to (2,5); opposite keys cancel each other out but still report Click.
			if (UnityEngine.Input.GetKey(KeyCode.A) || UnityEngine.Input.GetKey(KeyCode.Keypad4) || UnityEngine.Input.GetKey(KeyCode.Keypad1) || UnityEngine.Input.GetKey(KeyCode.Keypad7) || UnityEngine.Input.GetKey(KeyCode.LeftArrow))
			{
				this._newWorldPos.x -= 1f;
				directionKeyHeld = true;
			}
			if (UnityEngine.Input.GetKey(KeyCode.D) || UnityEngine.Input.GetKey(KeyCode.Keypad6) || UnityEngine.Input.GetKey(KeyCode.Keypad9) || UnityEngine.Input.GetKey(KeyCode.Keypad3) || UnityEngine.Input.GetKey(KeyCode.RightArrow))
			{
				this._newWorldPos.x += 1f;
				directionKeyHeld = true;
			}
			if (UnityEngine.Input.GetKey(KeyCode.W) || UnityEngine.Input.GetKey(KeyCode.Keypad8) || UnityEngine.Input.GetKey(KeyCode.Keypad9) || UnityEngine.Input.GetKey(KeyCode.Keypad7) || UnityEngine.Input.GetKey(KeyCode.UpArrow))
			{
				this._newWorldPos.y += 1f;
				directionKeyHeld = true;
			}
			if (UnityEngine.Input.GetKey(KeyCode.S) || UnityEngine.Input.GetKey(KeyCode.Keypad2) || UnityEngine.Input.GetKey(KeyCode.Keypad1) || UnityEngine.Input.GetKey(KeyCode.Keypad3) || UnityEngine.Input.GetKey(KeyCode.DownArrow))
			{
				this._newWorldPos.y -= 1f;
				directionKeyHeld = true;
			}
			if (directionKeyHeld)
			{
				return InputGesture.Click;
			}
			return InputGesture.Idle;
		}
	}
}
