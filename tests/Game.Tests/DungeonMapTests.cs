using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Adapter.Floors;
using MathExtension;
using Model.Dungeon;
using Tools.LevelGenerator;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A Game holding only what building a floor reads: a main camera, the game camera and a
    /// dungeon asset pool with every part the room definitions name. To be replaced by the host's
    /// set-up once it exists.
    /// </summary>
    internal static class DungeonWorld
    {
        private static readonly string[] Assets =
        {
            "floor", "floor01", "floor02", "floor03", "floor04", "wall01", "wall02", "wall03", "corner", "corner outer",
            "wall_cavity", "wall_cavity_slab_01", "wall_cavity_slab_02", "wall_cavity_spiderwebs",
            "wall_cavity_spiderwebs_left", "wall_cavity_spiderwebs_right", "wall_cavity_spiderweb_left",
            "door", "door_big", "door_frame", "door_element", "pillar", "barrel", "crate", "urn", "bones", "torch", "banner",
        };

        public static DungeonFloorAdapter MakeFloorAdapter()
        {
            var go = new GameObject("Game");
            go.SetActive(false);
            var game = go.AddComponent<Core.Game>();
            typeof(Core.Game).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, game);
            game._gameCamera = new GameObject("Game Camera").AddComponent<View.Camera.GameCamera>();
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<UnityEngine.Camera>();
            var pool = new GameObject("dungeon").AddComponent<View.GraphicAssetPool>();
            pool._graphicAssetIDLink = Assets.Select(name =>
            {
                var asset = new GameObject(name);
                asset.AddComponent<MeshFilter>();
                asset.AddComponent<MeshRenderer>();
                return new View.GraphicAssetPool.GraphicAssetIDLink { _assetID = name, _assetView = asset };
            }).ToArray();
            game._currentDungeonAssetPool = pool;
            return new DungeonFloorAdapter();
        }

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
            var adapter = DungeonWorld.MakeFloorAdapter();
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
            var adapter = DungeonWorld.MakeFloorAdapter();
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
            var adapter = DungeonWorld.MakeFloorAdapter();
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
