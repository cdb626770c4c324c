/*
 * Lays out a single room at (1,1): a random common room for the floor or, for boss dungeons, a
 * random special room whose name starts with "bossroom". One zero-size placeholder room is put in
 * _rooms both before and after it, and no IsAreaEmpty check or corridors are involved.
 */
using System.Collections.Generic;

namespace Model.Dungeon
{
	public class DungeonBuilderLayoutOneRoom : DungeonBuilderLayout
	{
		private List<string> _bossRooms = new List<string>();

		public DungeonBuilderLayoutOneRoom(Tools.LevelGenerator.Map map, MathExtension.RandomExt random)
			: base(map, random)
		{}

		public override void MakeDungeon(int floorIndex, int numberOfRooms, bool erode, bool bossDungeon)
		{
			_floorIndex = floorIndex;
			_map.Clear(Tools.LevelGenerator.Map.Tile.Unused);
			_map.SetBorder(Tools.LevelGenerator.Map.Tile.StoneWall);
			_rooms.Clear();
			_corridors.Clear();
			_apcandidates.Clear();
			_anchorpoints.Clear();
			_numRooms = 1;

			// Boss room names are gathered once per instance and reused on later calls.
			if (_bossRooms.Count == 0) {
				Dictionary<string, DungeonRoomDefinition> allRooms = DungeonRoomDefinition.GetSpecialRoomNames;
				foreach (KeyValuePair<string, DungeonRoomDefinition> r in allRooms) {
					if (r.Key.StartsWith("BossRoom".ToLower()))
						_bossRooms.Add(r.Key);
				}
			}

			/// the prev and the wanted room to test.
			DungeonRoom prev = new DungeonRoom(MathExtension.int2.zero, MathExtension.int2.zero);
			_rooms.Add(prev);
			int bossroomnum = _random.Next(_bossRooms.Count);
			DungeonRoomBuilder builder = bossDungeon ? GetRoomBuilder(_bossRooms[bossroomnum]) : GetRoomBuilder(true);
			MathExtension.int2 firstRoomStart = new MathExtension.int2(1, 1);
			builder.ExpandLayout(_random, 0);
			builder.Start = firstRoomStart;
			_rooms.Add(BuildRoom(builder));
			// _rooms now holds placeholder, built room, and the same placeholder object again.
			_rooms.Add(prev);
		}
	}
}
