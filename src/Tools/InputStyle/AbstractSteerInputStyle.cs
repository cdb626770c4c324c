/*
 * Turns a continuous steering vector into single-tile steps. FindDeltaPosition adds fractional
 * movement into _incDelta and turns it into at most one step per axis. It queues the reached tile
 * in the inherited _walkpath after a bounds and wall check. GetCommand then hands out queued tiles
 * one per call, as PickUp or Walk depending on _pickUp, which subclasses set.
 */
using System;
using MathExtension;
using Tools.LevelGenerator;
using UnityEngine;

namespace Tools.InputStyle
{
	public abstract class AbstractSteerInputStyle : AbstractInputStyle
	{
		
		/// <summary>
		/// Carries leftover fractional movement between calls; subclasses reset it when a new
		/// gesture starts.
		/// </summary>
		protected Vector2 _incDelta;
		protected bool _pickUp;

		public bool FindDeltaPosition(int2 positionOnMap, Vector2 delta)
		{
			_walkpath.Clear();
			_incDelta += delta;
			int2 deltaSigned = int2.zero;
			// Thresholds are strict, so a component must exceed 1 to step: adding (0.6, 0.2) twice
			// gives (1.2, 0.4), which steps x by +1 and leaves (0.2, 0.4).
			if (_incDelta.x > 1) {
				_incDelta.x--;
				deltaSigned.x = 1;
			}
			if (_incDelta.x < -1) {
				_incDelta.x++;
				deltaSigned.x = -1;
			}
			if (_incDelta.y > 1) {
				_incDelta.y--;
				deltaSigned.y = 1;
			}
			if (_incDelta.y < -1) {
				_incDelta.y++;
				deltaSigned.y = -1;
			}
			if (deltaSigned == int2.zero) {
				return false;
			}
			bool addedNewPosition = AddNewPosition(positionOnMap + deltaSigned);
			// If the combined, possibly diagonal, tile is blocked, try the y direction of the raw
			// delta alone, then its x direction alone; false is returned when none of them fits.
			if (!addedNewPosition) {
				// test double movement
				int deltaSavedX = deltaSigned.x;
				if (deltaSigned.x != 0) {		// only y movement remains 
					deltaSigned.x = 0;
					if (delta.y < 0) {
						deltaSigned.y = -1;
					}
					else if (delta.y > 0) {
						deltaSigned.y = 1;
					}
					if (delta.y != 0) {
						addedNewPosition = AddNewPosition(positionOnMap + deltaSigned);
					}
				}
				if (!addedNewPosition && deltaSigned.y != 0) {		// sinlge move not possible - try double
					if (deltaSavedX != 0) {		// ok allow previous x double step
						deltaSigned.x = deltaSavedX;
					}
					deltaSigned.y = 0;
					if (delta.x < 0) {
						deltaSigned.x = -1;
					}
					else if (delta.x > 0) {
						deltaSigned.x = 1;
					}
					if (delta.x != 0) {
						addedNewPosition = AddNewPosition(positionOnMap + deltaSigned);
					}
				}
			}
			return addedNewPosition;
		}
		
		protected bool AddNewPosition(int2 position)
		{
			var map = _dungeonFloorAdapter._dungeonFloor._map;
			if (!map.IsOutOfBounds(position.x,position.y) && !Map.IsWallAt(map, position.x, position.y)){
				_walkpath.Add(position);
				return true;
			}
			return false;
		}
		
		public override UserCommand GetCommand(ref int2 nextPositionOnMap) {
			bool isPath = _walkpath.Index < _walkpath.Count;
			if (isPath) {
				nextPositionOnMap = _walkpath.GetAtIndex;
				_walkpath.Index++;
				return _pickUp ? UserCommand.PickUp : UserCommand.Walk;
			}
			return UserCommand.Idle;
		}
	}
}
