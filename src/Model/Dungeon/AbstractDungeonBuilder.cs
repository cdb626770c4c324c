using System.Collections.Generic;

namespace Model.Dungeon
{
	/// <summary>
	/// Base of the floor builders: lays out rooms, corridors and doors on a map. The two tables
	/// turn characters of a room's "layout" grid into asset names; characters in neither table are
	/// digits indexing the room definition's own parts.
	/// </summary>
	public abstract class AbstractDungeonBuilder
	{
		public int _numRooms;

		/// <summary>
		/// Door part placed at a door or connection cell; an empty name is a passage with no door.
		/// </summary>
		public static Dictionary<char, string> LayoutToDoorName = new Dictionary<char, string>()
		{
			{ 'd', "door" },
			{ 'D', "door_big" },
			{ 'x', string.Empty },
			{ 'X', string.Empty },
			{ ' ', string.Empty },
		};

		/// <summary>
		/// Wall pieces: '=' plain wall, '-' wall that may carry a wall item, '#' door frame beside a
		/// door, 'c' corner, 'o' outer corner. '.' is kept-free floor and places nothing.
		/// </summary>
		public static Dictionary<char, string> LayoutToPartName = new Dictionary<char, string>()
		{
			{ '=', "wall" },
			{ '-', "wall" },
			{ '#', "door_frame" },
			{ 'c', "corner" },
			{ 'o', "corner outer" },
			{ '.', string.Empty },
		};

		/// <summary>
		/// Builds the floor; floorIndex picks the rooms allowed on it, and bossDungeon asks for a
		/// boss room.
		/// </summary>
		public abstract void MakeDungeon(int floorIndex, int numberOfRooms, bool erode, bool bossDungeon);

		public abstract List<DungeonRoom> GetRooms { get; }

		public abstract List<DungeonRoom> GetCorridors { get; }

		public abstract List<DungeonDoor> GetDoors { get; }
	}
}
