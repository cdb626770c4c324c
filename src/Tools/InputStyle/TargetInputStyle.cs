/*
 * Tap-to-target control: GetGesture stores the character tile and the tapped tile, with (-1,-1)
 * meaning no tap. GetCommand turns a tap on the same row or column into a pickup, a ranged attack
 * on a living character, or a single step toward the tap.
 */
using Common;
using MathExtension;
using Model.Dungeon;
using Tools.Input;

namespace Tools.InputStyle
{
	public class TargetInputStyle : AbstractInputStyle
	{
		private int2 _currentPosition;

		public override InputGesture GetGesture(int2 currentPosition)
		{
			InputGesture gesture = _input.GetInputGesture(currentPosition);
			InputGesture flagStart = gesture & InputGesture.Start;
			gesture &= InputGesture.Mask;
			if (gesture == InputGesture.Click) {
				_currentPosition = currentPosition;
				_clickPosition = GetWorldToMapPosition();
				return InputGesture.Click | flagStart;
			}
			_clickPosition = new int2(-1,-1);
			return gesture | flagStart;
		}

		public override UserCommand GetCommand(ref int2 nextPositionOnMap)
		{
			if (_clickPosition == new int2(-1,-1)) {
				return UserCommand.Idle;
			}
			int2 delta = _clickPosition - _currentPosition;
			if (delta.x == 0 && delta.y == 0) {
				return UserCommand.PickUp;
			}
			// no diagonals
			if (delta.x != 0 && delta.y != 0) {
				return UserCommand.Idle;
			}
			int2 deltaSigned = delta.Sign();
			int2 localPosition = _currentPosition;
			// check if everything is fine
			while (localPosition != _clickPosition) {
				if(!_dungeonFloorAdapter.IsFloorAndVisibleAt(localPosition)){
					return UserCommand.Idle;
				}
				localPosition += deltaSigned;
			}
			
			// is there a living character which can be attacked
			DungeonCharacter aggressor = _dungeonFloorAdapter._dungeonFloor.GetCharacterAtPosition(_clickPosition);
			if (aggressor != null && aggressor._age > 0) {
				localPosition = _currentPosition;
				// check if everything is fine
				while (localPosition != _clickPosition) {
					bool isPath = _dungeonFloorAdapter._dungeonFloor.IsFloorPathAt(localPosition);
					if (!isPath) {
						return UserCommand.Idle;
					}
					localPosition += deltaSigned;
				}
				nextPositionOnMap = _clickPosition;
				return UserCommand.Attack;
			}
			// just move move move as long as is dungeon floor
			nextPositionOnMap = _currentPosition + deltaSigned;
			return UserCommand.WalkEndPickUp;
		}
	}
}
