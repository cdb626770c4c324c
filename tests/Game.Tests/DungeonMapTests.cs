using System.Collections.Generic;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;
using Tools.LevelGenerator;
using Xunit;

namespace Game.Tests
{
    /// <summary>Helpers to read a generated floor.</summary>
    internal static class DungeonWorld
    {
        public static string Cells(Map map)
        {
            var cells = new char[map._width * map._height];
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = (char)('0' + (int)map.GetCell(i % map._width, i / map._width));
            }
            return new string(cells);
        }

        /// <summary>Steps N/E/S/W over cells the floor calls path, as the hero walks.</summary>
        public static bool Reachable(DungeonFloor floor, int2 from, Map.Tile target)
        {
            var seen = new HashSet<int2> { from };
            var open = new Queue<int2>(seen);
            while (open.Count > 0)
            {
                int2 cell = open.Dequeue();
                if (floor._map.GetCell(cell) == target)
                {
                    return true;
                }
                for (int d = 0; d < 4; d++)
                {
                    int2 next = cell + int2.Directions[d];
                    if (!floor._map.IsOutOfBounds(next.x, next.y) && floor.IsFloorPathAt(next) && floor._map.GetCell(next) != Map.Tile.Unused && seen.Add(next))
                    {
                        open.Enqueue(next);
                    }
                }
            }
            return false;
        }
    }

    public class DungeonMapTests
    {
        [Fact]
        public void GeneratedFloorHasStartStairsAndAReachableExit()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = run.Game.GetFloorAdapter;
            for (int floorIndex = 1; floorIndex <= 4; floorIndex++)
            {
                adapter._dungeonFloor._currentFloor = floorIndex;
                adapter.GenerateMap(DungeonFloor.MapType.Dungeon);

                int2 start;
                Assert.True(adapter.GetPositionOfTileType('\b', out start));
                Assert.Equal(Map.Tile.PrevFloor, adapter._dungeonFloor._map.GetCell(start));
                Assert.True(DungeonWorld.Reachable(adapter._dungeonFloor, start, Map.Tile.NextFloor));
            }
        }

        [Fact]
        public void OneSeedGivesOneMap()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = run.Game.GetFloorAdapter;
            adapter._dungeonFloor._currentFloor = 2;
            adapter.CreateMap(15, 11, 4711);
            adapter.MakeDungeonLevel(false);
            string first = DungeonWorld.Cells(adapter._dungeonFloor._map);
            string room = adapter._dungeonFloor.GetRooms[1]._definition._name;

            adapter.CreateMap(15, 11, 4711);
            adapter.MakeDungeonLevel(false);
            Assert.Equal(first, DungeonWorld.Cells(adapter._dungeonFloor._map));
            Assert.Equal(room, adapter._dungeonFloor.GetRooms[1]._definition._name);
            Assert.Equal(4711, adapter._dungeonFloor._map._seed);
        }

        [Fact]
        public void BossFloorTakesABossRoom()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = run.Game.GetFloorAdapter;
            adapter._dungeonFloor._currentFloor = 3;
            adapter.CreateMap(15, 11, 99);
            adapter.MakeDungeonLevel(false, true);

            DungeonRoom room = adapter._dungeonBuilder.GetRooms[1];
            Assert.StartsWith("bossroom", room._definition._name.ToLower());
            int2 start;
            Assert.True(adapter.GetPositionOfTileType('\b', out start));
            Assert.True(DungeonWorld.Reachable(adapter._dungeonFloor, start, Map.Tile.NextFloor));
        }
    }
}
