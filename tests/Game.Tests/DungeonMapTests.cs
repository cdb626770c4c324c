using System.Collections.Generic;
using System.Reflection;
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

        /// <summary>A 15x11 floor of that index made from the seed on the game's floor adapter, as the game makes a (boss) floor.</summary>
        public static DungeonFloorAdapter Make(int floorIndex, int seed, bool boss = false)
        {
            DungeonFloorAdapter adapter = Core.Game.Instance.GetFloorAdapter;
            adapter._dungeonFloor._currentFloor = floorIndex;
            adapter.CreateMap(15, 11, seed);
            adapter.MakeDungeonLevel(false, boss);
            return adapter;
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
            DungeonFloorAdapter adapter = DungeonWorld.Make(2, 4711);
            string first = DungeonWorld.Cells(adapter._dungeonFloor._map);
            string room = adapter._dungeonFloor.GetRooms[1]._definition._name;

            DungeonWorld.Make(2, 4711);
            Assert.Equal(first, DungeonWorld.Cells(adapter._dungeonFloor._map));
            Assert.Equal(room, adapter._dungeonFloor.GetRooms[1]._definition._name);
        }

        [Fact]
        public void ARoomFitsWhereItsRowsStayInsideTheMap()
        {
            var map = new Map(15, 11, 1);
            map.SetBorder(Map.Tile.StoneWall);
            var builder = new DungeonBuilderLayout(map, map._rand);
            MethodInfo isAreaEmpty = typeof(DungeonBuilderLayout).GetMethod("IsAreaEmpty", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)isAreaEmpty.Invoke(builder, new object[] { new int2(1, 1), new int2(4, 4) }));
            Assert.False((bool)isAreaEmpty.Invoke(builder, new object[] { new int2(1, 7), new int2(4, 4) }));
        }

        [Fact]
        public void FloorSettingsTakeTheMonstersInAChestAlsoByTheFieldsName()
        {
            var values = new Dictionary<string, object> { { "NumMonstersInChest", 2 } };
            Assert.Equal(2, DungeonFloorSettings.ReadFromDictionary(values).NumMonstersInChest);
        }

        [Fact]
        public void BossFloorTakesABossRoom()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = DungeonWorld.Make(3, 99, true);

            DungeonRoom room = adapter._dungeonBuilder.GetRooms[1];
            Assert.StartsWith("bossroom", room._definition._name.ToLower());
            int2 start;
            Assert.True(adapter.GetPositionOfTileType('\b', out start));
            Assert.True(DungeonWorld.Reachable(adapter._dungeonFloor, start, Map.Tile.NextFloor));
        }
    }
}
