/*
 * Describes a rectangular room by its corner and its size. Contains and the random-position
 * helpers treat the cells from _position to _position + _size inclusive as the room, with the
 * outer ring counted as walls.
 */
using UnityEngine;
using MathExtension;

namespace Model.Dungeon
{
	public class DungeonRoom
	{
		public int2 _position;
		public int2 _size;
		public int2.DirectionName _direction = int2.DirectionName.End8Nib;
		public DungeonRoomLayout _layout;
		public DungeonRoomDefinition _definition;

		public DungeonRoom (int2 position, int2 size)
		{
			_position = position;
			_size = size;
		}

		/// <summary>
		/// The layout and definition references are shared with the source room.
		/// </summary>
		public DungeonRoom (DungeonRoom room)
		{
			_position = room._position;
			_size = room._size;
			_layout = room._layout;
			_definition = room._definition;
			_direction = room._direction;
		}

		public bool IsCorridor {
			get { 
				// A definition's flag wins; without one, a room counts as a corridor when its
				// direction differs from End8Nib.
				return _definition != null ? _definition._isCorridor : _direction != int2.DirectionName.End8Nib;
			}
		}

		public bool Contains(int2 coords) {
			var xin = coords.x >= _position.x && coords.x <= (_position.x + _size.x);
			var yin = coords.y >= _position.y && coords.y <= (_position.y + _size.y);
			return xin && yin;
		}

		public int2 GetRandomPosition() {
			// Integer Range excludes its maximum, so x falls between _position.x + 1 and
			// _position.x + _size.x - 1. For example, x = 2 and size 5 give x values from 3 to 6,
			// the interior cells only.
			return new int2 (UnityEngine.Random.Range (_position.x+1, (_position.x+_size.x-1)+1),
							 UnityEngine.Random.Range (_position.y+1, (_position.y+_size.y-1)+1));
		}

		public int2 GetRandomPositionIncludingWalls() {
			// Here the range reaches _position.x + _size.x, matching the inclusive bounds of
			// Contains.
			return new int2 (UnityEngine.Random.Range (_position.x, _position.x+_size.x+1),
			                 UnityEngine.Random.Range (_position.y, _position.y+_size.y+1));
		}

		public override string ToString ()
		{
			return this._layout._name +": "+ _position +" "+ _size +" "+ (IsCorridor ? "corridor" : "room");
		}
	}
}
