/*
 * Click-to-walk input: each gesture picks a target tile under the pointer and runs SimplifiedAStar
 * from the character to it, over tiles the adapter reports as floor and visible. The route is
 * stored in _walkpath, and GetCommand releases one route tile per call, marking the final one for
 * pickup.
 */
using System;
using Tools.Input;
using Tools.LevelGenerator;
using Common;
using Core;
using MathExtension;
using Model.Dungeon;
using Pathfinder;
using UnityEngine;
using View.Dungeon;

namespace Tools.InputStyle
{
	public class AutoWalkInputStyle : AbstractInputStyle {
		
		public int _alternatePickupClick;
		protected SimplifiedAStar _astar = new SimplifiedAStar();
		
		public override InputGesture GetGesture(int2 positionOnMap)
		{
			InputGesture gesture = InputGesture.Click & InputGesture.Mask;
			_clickPosition = GetWorldToMapPosition();

			// if user taps on a position already; then enforce pickup action 
			int2 clickPos = _clickPosition;
			// for alternating pickup to avoid objects accidentally or deliberate un-picked 
			if (_alternatePickupClick == 0) {
				clickPos.x++;
			}
			_alternatePickupClick = 1 - _alternatePickupClick;
			
			if (gesture == InputGesture.Click && PathToPosition(positionOnMap, clickPos)) {
				// When the route has more than one entry, walking starts at its second entry.
				_walkpath.Index = 0;
				if (_walkpath.Count > 1) {
					_walkpath.Index = 1;
				}
				return InputGesture.Click;
			}
			return gesture;
		}
		
		public override UserCommand GetCommand(ref int2 nextPositionOnMap)
		{
			bool isPath = _walkpath.Index < _walkpath.Count;
			if (isPath) {
				nextPositionOnMap = _walkpath.GetAtIndex;
				_walkpath.Index++;
				// last item -> walk there and pickup
				if (_walkpath.Count == 1) {
					return UserCommand.PickUp;
				}
				if (_walkpath.Count == _walkpath.Index) {
					return UserCommand.WalkEndPickUp;
				}
				return UserCommand.Walk;
			}
			return UserCommand.Idle;
		}

		public bool PathToPosition(int2 position, int2 destination)
		{
			Map map = _dungeonFloorAdapter._dungeonFloor._map;
			DungeonFloorView view = _dungeonFloorAdapter._dungeonFloorView;
			if (!map.IsOutOfBorder(destination.x, destination.y)){
				StartSearchPath(position,destination);
				return true;
			}
			// try neighbor tiles
			int dMin = Int32.MaxValue;
			int newInd = -1;
			for (int ind = 0; ind < 8; ind++) {
				var xy = destination + int2.Directions[ind];
				if (!map.IsOutOfBorder(xy.x, xy.y) && view._visibilityColorMap.IsKnownAt (xy)) {
					int d = int2.AbsDistance(position,xy);
					if (d < dMin) {
						dMin = d;
						newInd = ind;
					}
				}
			}
			if (newInd >= 0) {
				var xy = destination + int2.Directions[newInd];
				StartSearchPath(position,xy);
				return true;
			}
			return false;
		}
		
		protected void StartSearchPath(int2 from, int2 to)
		{
			_walkpath.Clear();
			_astar._isFloorAt = _dungeonFloorAdapter.IsFloorAndVisibleAt;
			_astar.SearchPath(ref _walkpath,from,to);
		}
	}
}
