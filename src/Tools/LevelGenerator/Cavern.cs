namespace Tools.LevelGenerator
{
	public static class Cavern
	{
		public delegate bool BuildWallDelegate(Map map, int x, int y);
		public static BuildWallDelegate _buildWall = BuildWall_CA324x;
		
		public static void SetDelegateBuildWall(BuildWallDelegate buildWall)
		{
			_buildWall = buildWall;
		}
		
		// procedural cave system
		// the wall percentage should be between 40 - 45
		// Always give at least 1 cell border   
		public static void MakeCavern(Map map, int wallPercentage)
		{
			map.RandomFill(Map.Tile.DirtFloor,Map.Tile.DirtWall, wallPercentage);
			map.SetBorder(Map.Tile.DirtWall, 2);
			int height = map._height - 1;
			int width = map._width - 1;
		
			for (int y = 1; y < height; y++) {
				for (int x = 1; x < width; x++) {
					// Reads and writes the same map, so cells already updated in this pass affect
					// their neighbours.
					map.SetCell(x, y, _buildWall(map, x, y) ? Map.Tile.DirtWall : Map.Tile.DirtFloor);
				}
			}
			JoinCavernBubbles.Join(map);
			RemoveInsideWalls(map);
		}

		/// <summary>
		/// A wall with 4 or more wall neighbours stays a wall; floor turns to wall with 5 or more;
		/// everything else becomes floor.
		/// </summary>
		public static bool BuildWall_CA324x(Map map, int x, int y)
		{
			int numAdjacentWalls = map.CountAdjacentWalls(x, y); //Places a limit on making the pit to large.

			// The below settings create smoother edges & more accurate levels of
			// 40-45 % of map filled.
			// Shallower pits make smoother edge than higher pits.
			
			if (Map.IsWallAt(map, x, y)) {
				if (numAdjacentWalls > 3) {
					return true;
				}
				if (numAdjacentWalls < 2) {
					return false;
				}
			}
			else {
				if (numAdjacentWalls > 4) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A wall with at least 4 neighbours stays; floor needs 6 or more to become wall.
		/// </summary>
		public static bool BuildWall_CAx45x(Map map, int x, int y)
		{
			int numAdjacentWalls = map.CountAdjacentWalls(x, y); //Places a limit on making the pit to large.
			// The below settings create smoother edges & more accurate levels of
			// 40-45 % of map filled.
			// Shallower pits make smoother edge than higher pits.
			
			if (Map.IsWallAt(map, x, y)) {
				if (numAdjacentWalls < 4) {
					return false;
				}
				return true;
			}
			else {
				if (numAdjacentWalls > 5) {
					return true;
				}
			}
			return false;
		}
		
		private static void RemoveInsideWalls(Map map)
		{
			// remove enclosed walls
			Map.SetDelegateIsWallAt(IsWallOrEmptyAt);
			Map.Tile tile;
			int height = map._height - 1;
			int width = map._width - 1;

			for (int y = 1; y < height; y++) {
				for (int x = 1; x < width; x++) {
					tile = map.GetCell(x, y);
					if (tile == Map.Tile.DirtWall) {
						int numAdjacentWalls = map.CountAdjacentWalls(x, y);
						// A wall surrounded on all 8 sides becomes Unused; cells already marked
						// Unused still count toward later neighbours.
						if (numAdjacentWalls == 8) {
							map.SetCell(x, y, Map.Tile.Unused);
						}
					}
				}
			}
		}
		
		private static bool IsWallOrEmptyAt(Map map, int x, int y)
		{
			return map.GetCell(x,y) == Map.Tile.DirtWall || map.GetCell(x,y) == Map.Tile.Unused;
		}


	}
}
