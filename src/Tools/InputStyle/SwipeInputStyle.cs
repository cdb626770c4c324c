/*
 * Swipe control: GetGesture sums pan movement in map units until one axis passes the settings
 * threshold, then records a single unit step in _swipeDelta and ignores the rest of that swipe.
 * GetCommand consumes that step, attacking the first living character along the swipe line or
 * walking one tile. In tutorial mode the step comes only from TutorialModeSetSwipeDelta.
 */
using Core;
using MathExtension;
using Model.Dungeon;
using Tools.Input;
using UnityEngine;
using View;

namespace Tools.InputStyle
{
	public class SwipeInputStyle : AbstractInputStyle
	{
		int2 _swipeDelta;
		Vector2 _accumulate;
		bool _ignoreEndOfSwipe;

		public override InputGesture GetGesture(int2 currentPosition)
		{
			if (Game.Instance.IsInTutorialMode) {
				if (_swipeDelta == int2.zero) {
					return InputGesture.Idle;
				}
				return InputGesture.Click;
			}
			InputGesture gesture = _input.GetInputGesture(currentPosition);

			// The step is cleared on each non-tutorial call, so GetCommand only sees it if it runs
			// before the next GetGesture.
			_swipeDelta = int2.zero;
			if ((gesture & InputGesture.Start) == InputGesture.Start) {
				_swipeDelta = int2.zero;
				_accumulate = Vector2.zero;
				_ignoreEndOfSwipe = false;
			}
			else if (!_ignoreEndOfSwipe && (gesture & InputGesture.Pan) == InputGesture.Pan) {
				_accumulate += ModelToView.GetVector2MapPosition(_input.CurrentWorldDirection);
				// After a swipe fires, further pan movement is ignored until the next gesture
				// start resets the flag.
				_ignoreEndOfSwipe = ComputeSwipeDelta();
				if (_ignoreEndOfSwipe) {
					_accumulate = Vector2.zero;
					return InputGesture.Click;
				}
			}
			if ((gesture & InputGesture.Click) == InputGesture.Click) {
				return gesture | InputGesture.Illegal;
			}
			return gesture;
		}

		bool ComputeSwipeDelta()
		{
			Vector2 value = _accumulate;
			float dx = Mathf.Abs(value.x);
			float dy = Mathf.Abs(value.y);
			float normDrag = Mathf.Max(dx,dy);
			// Ties go to x; with a threshold below 0.8, an accumulated (0.3, -0.8) gives the step
			// (0, -1).
			if (normDrag > Game.Instance._settings._swipeThreshold) {
				if (dx >= dy) {
					_swipeDelta = new int2((int)Mathf.Sign(value.x),0);
				}
				else {
					_swipeDelta = new int2(0,(int)Mathf.Sign(value.y));
				}
				return true;
			}
			return false;
		}

		public override UserCommand GetCommand(ref int2 nextPositionOnMap)
		{
			if (_swipeDelta == int2.zero) {
				return UserCommand.Idle;
			}
			int2 delta = _swipeDelta;
			_clickPosition = nextPositionOnMap + delta;
			_swipeDelta = int2.zero;

			// first check if an attack is possible 
			int2 nextPos = _clickPosition;
			if (_dungeonFloorAdapter._dungeonFloor._map.IsOutOfBounds(nextPos.x, nextPos.y)) {
				return UserCommand.Idle;
			}
			if (!_dungeonFloorAdapter.IsFloorAndVisibleAt(nextPos)){
				return UserCommand.Idle;
			}
			DungeonCharacter aggressor;
			// ensure no overdraw 
			int maxDraw = 10;
			nextPos = _clickPosition;
			while (!_dungeonFloorAdapter._dungeonFloor._map.IsOutOfBounds(nextPos.x, nextPos.y) && maxDraw >= 0) {
				aggressor = _dungeonFloorAdapter._dungeonFloor.GetCharacterAtPosition(nextPos);
				if (aggressor != null && aggressor._age > 0) {	// is there a living character?
					nextPositionOnMap = nextPos;
					return UserCommand.Attack;
				}
				if (!_dungeonFloorAdapter._dungeonFloor.IsFloorPathAt(nextPos)) {
					break;
				}
				nextPos += delta;
				maxDraw--;
			}
			if (_dungeonFloorAdapter._dungeonFloor.IsFloorPathAt(_clickPosition)) {
				nextPositionOnMap = _clickPosition;
				return UserCommand.WalkEndPickUp;
			}
			return UserCommand.Idle;
		}

		// NOTE : TutorialMode - delegated method 
		public void TutorialModeSetSwipeDelta(int2 swipeDelta)
		{
			_swipeDelta = swipeDelta;
		}
	}
}
