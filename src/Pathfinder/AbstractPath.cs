using System.Collections.Generic;
using Pathfinder;
using MathExtension;

namespace Pathfinder {
	/// <summary>
	/// Shared base for grid path searches. It finds walkable four-way neighbours and their step
	/// costs through two delegates. _isFloorAt must be assigned before GetNeighbours runs. _costAt
	/// defaults to a cost of zero.
	/// </summary>
	public abstract class AbstractPath {
		
		public delegate int IntDelegateInt2(int2 x);
		public delegate bool IsFloorAndVisibleAtDelegate(int2 x);
		
		public IsFloorAndVisibleAtDelegate _isFloorAt;
		public IntDelegateInt2 _costAt = ZeroCost;
		public int _neighbourOffset;
		
		
		public class NeighbourCost {
			public int2 x;
			public int cost;

			public override string ToString() {
				return x + " : " + cost;
			}
		}

		private static int ZeroCost(int2 x) {
			return 0;
		}

		protected AbstractPath() { }

		protected void GetNeighbours(
			ref List<NeighbourCost> neighbours,
			int2 x) {
			
			neighbours.Clear ();
			
			for (int e = 0; e < 4; e++) {
				var neighbourCost = new NeighbourCost();
				
				// _neighbourOffset rotates the order in which the four directions are tried. An
				// offset of 2 visits indices 2, 3, 0, 1. The single subtraction keeps indices in
				// range only for offsets from 0 to 4.
				int i = e + _neighbourOffset;
				if (i >= 4) i -= 4; // in C# mod means remainder of difference - silly!
				
				neighbourCost.x = x + int2.Directions [i];
				if (_isFloorAt ( neighbourCost.x )) {
					// Cells that are not floor are left out. The cost is the direction's AbsLength
					// plus any extra cost from _costAt at the target cell.
					neighbourCost.cost = int2.Directions [i].AbsLength + _costAt ( neighbourCost.x );
					neighbours.Add (neighbourCost);
				}
			}
		}
		
	}
}
