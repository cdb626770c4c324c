/*
 * Holds one level-generator anchor: a map position, a direction, a room chance, a count field and
 * a room reference.
 */
using MathExtension;
using Model.Dungeon;

namespace Tools.LevelGenerator
{
	public class AnchorPoint
	{
		/// <summary>
		/// Bit flags: the four directions occupy bits 0 to 3 and Encoded sits at bit 16, clear of
		/// them.
		/// </summary>
		public const int Encoded = 1 << 16;
		public const int North = 1 << 0;
		public const int East = 1 << 1;
		public const int South = 1 << 2;
		public const int West = 1 << 3;

		public int2 _position;
		public int2.DirectionName _direction;
		public int _chanceRoom;

		/// <summary>
		/// Stays -1 when the four-argument constructor is used.
		/// </summary>
		public int _numNewAnchorPoints = -1;
		public DungeonRoom _room;
				
		/// <summary>
		/// Copies ap shifted by positionOffset; the room reference is shared, not cloned.
		/// </summary>
		public AnchorPoint(AnchorPoint ap, int2 positionOffset)
		{
			this._position = ap._position + positionOffset;
			this._direction = ap._direction;
			this._chanceRoom = ap._chanceRoom;
			this._numNewAnchorPoints = ap._numNewAnchorPoints;
			this._room = ap._room;
		}
		
		public AnchorPoint(int2 position, int2.DirectionName direction, int chanceRoom, int numNewAnchorPoints, DungeonRoom room)
		{
			this._position = position;
			this._direction = direction;
			this._chanceRoom = chanceRoom;
			this._numNewAnchorPoints = numNewAnchorPoints;
			this._room = room;
		}
		
		public AnchorPoint(int2 position, int2.DirectionName direction, int chanceRoom, DungeonRoom room)
		{
			this._position = position;
			this._direction = direction;
			this._chanceRoom = chanceRoom;
			this._room = room;
		}
		
		public override string ToString()
		{
			return _position +" "+ _direction;
		}

	}
}
