using Tools.LevelGenerator;
using UnityEngine;

namespace Model.Dungeon
{
	public class DungeonDoor
	{
		public MathExtension.int2 _position;
		public Map.Tile _tile;
		/// 1x1 vs. 2x1, 2x2.
		public bool _big;
		/// rotation and wall position
		public bool _horizontalPassage;
		/// door orientation
		public MathExtension.int2.DirectionName _directionA;
		/// plugged into roomA or roomB?
		public DungeonRoom _roomA;
		public DungeonRoom _roomB;
		public string _partName;

		/// <summary>
		/// Only the low two bits of the rotation are used, so 5 gives the same direction as 1.
		/// </summary>
		public DungeonDoor(MathExtension.int2 position, Map.Tile tile, int rotation) :
			this(position, tile, (MathExtension.int2.DirectionName)(rotation & 3))
		{ }

		public DungeonDoor(MathExtension.int2 position, Map.Tile tile, MathExtension.int2.DirectionName direction)
		{
			_position = position;
			_tile = tile;
			_horizontalPassage = MathExtension.int2.IsDirectionHorizontal(direction);
			_directionA = direction; /// used in CleanupDoorPassages to orient special corridor door passage.
		}

		public override string ToString()
		{
			return _position + " t:" + _tile + " b:" + _big + " h:" + _horizontalPassage;
		}
	}
}
