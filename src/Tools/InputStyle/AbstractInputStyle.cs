/*
 * Base for control schemes that turn an AbstractInput into gestures and commands, keeping a walk
 * path with a moving index.
 */
using MathExtension;
using Tools.Collections;
using Tools.Input;
using UnityEngine;

namespace Tools.InputStyle
{
	public abstract class AbstractInputStyle
	{
		public AbstractInput _input;
        public Adapter.Floors.DungeonFloorAdapter _dungeonFloorAdapter;
		protected ListWithIndex<int2> _walkpath = new ListWithIndex<int2>();

		protected readonly Vector3 half = 0.5f * Vector3.one;

		protected int2 _clickPosition;

		public Vector3 CurrentWorldDirection
		{
			get
			{
				return this._input.CurrentWorldDirection;
			}
		}

		public int2 GetWorldToMapPosition()
		{
			Vector3 worldPos = this._input.CurrentWorldPos + this.half;
			// Adds 0.5 and then truncates x and z, so world (2.6, _, 1.4) maps to (3, 1);
			// truncation goes toward zero, so -0.7 also becomes 0.
			return new int2((int)worldPos.x, (int)worldPos.z);
		}

		public abstract InputGesture GetGesture(int2 positionOnMap);

        public abstract UserCommand GetCommand(ref int2 nextPositionOnMap);

		public virtual void UndoNextPosition(int2 nextPositionOnMap)
		{
			// Steps the index back only when the previous path entry equals nextPositionOnMap, and
			// restores it otherwise.
			if (this._walkpath.Index > 0)
			{
				this._walkpath.Index--;
				if (nextPositionOnMap != this._walkpath.GetAtIndex)
				{
					this._walkpath.Index++;
				}
			}
		}

		public void ClearPositionList()
		{
			this._walkpath.Clear();
		}

		public ListWithIndex<int2> OverrideWalkpath
		{
			get
			{
				return this._walkpath;
			}
		}
	}
}
