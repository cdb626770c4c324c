/*
 * Checks dungeon floor generation and the floor view through the game's shared floor adapter,
 * using the DungeonWorld helpers to build, flatten and walk floors. Tests that need the game open
 * a GameRun for their length. Make and GenerateMap both write into that one adapter, so a map read
 * after a second build reflects the newer floor. A few tests instead build a Map, a mesh helper, a
 * layout builder or floor settings directly, without a GameRun.
 */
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
        /// <summary>
        /// Flattens the map row by row into one char per cell, '0' plus the tile's numeric value,
        /// so two maps compare as strings; index i maps to x = i % width and y = i / width, so with
        /// width 15, i = 16 is cell (1,1).
        /// </summary>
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
            // The adapter is the game's own, not a new one, so each call overwrites the floor
            // built by the previous call.
            DungeonFloorAdapter adapter = Core.Game.Instance.GetFloorAdapter;
            adapter._dungeonFloor._currentFloor = floorIndex;
            // The seed goes into map creation before the level is built, so the same floor index
            // and seed should yield the same cells and rooms.
            adapter.CreateMap(15, 11, seed);
            adapter.MakeDungeonLevel(false, boss);
            return adapter;
        }

        /// <summary>Steps N/E/S/W over cells the floor calls path, as the hero walks.</summary>
        public static bool Reachable(DungeonFloor floor, int2 from, Map.Tile target)
        {
            // Breadth-first search; seen both stops revisits and seeds the queue, so the start
            // cell is tested against the target even if it is not itself a path cell.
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
                    // A neighbour is taken only if it is inside the map, the floor calls it path
                    // and it is not Unused; seen.Add returning false skips cells already queued.
                    if (!floor._map.IsOutOfBounds(next.x, next.y) && floor.IsFloorPathAt(next) && floor._map.GetCell(next) != Map.Tile.Unused && seen.Add(next))
                    {
                        open.Enqueue(next);
                    }
                }
            }
            // The queue emptied without meeting the target tile, so it is cut off from the start.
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
                // GenerateMap is run for floor indices 1 to 4 so that each one gets its own check.
                adapter.GenerateMap(DungeonFloor.MapType.Dungeon);

                int2 start;
                Assert.True(adapter.GetPositionOfTileType('\b', out start));
                // The position found for that tile char must hold PrevFloor, and the NextFloor
                // tile must be reachable from there.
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

            // The second build overwrites the same adapter's map, so adapter still points at the
            // new floor when the cells and room 1's name are compared.
            DungeonWorld.Make(2, 4711);
            Assert.Equal(first, DungeonWorld.Cells(adapter._dungeonFloor._map));
            Assert.Equal(room, adapter._dungeonFloor.GetRooms[1]._definition._name);
        }

        [Fact]
        public void TheCavernRuleX45XKeepsAWallWithFourWallNeighbours()
        {
            // Runs without a GameRun, so the Map type's wall-check delegate is reset before the
            // map is made.
            Map.ResetDelegateIsWallAt();
            var map = new Map(5, 5, 1);
            map.Clear(Map.Tile.DirtFloor);
            // A plus shape of walls. Counting all eight neighbours, the centre (2,2) has four
            // walls ((1,2), (3,2), (2,1), (2,3)), while (1,2) has three ((2,1), (2,2), (2,3)).
            foreach (int2 cell in new[] { new int2(2, 2), new int2(1, 2), new int2(3, 2), new int2(2, 1), new int2(2, 3) })
            {
                map.SetCell(cell, Map.Tile.DirtWall);
            }
            Assert.True(Cavern.BuildWall_CAx45x(map, 2, 2));
            Assert.False(Cavern.BuildWall_CAx45x(map, 1, 2));
        }

        [Fact]
        public void TheBuiltFloorFindsTheWallsAroundACell()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = DungeonWorld.Make(2, 4711);
            int2 start;
            Assert.True(adapter.GetPositionOfTileType('\b', out start));
            var around = new List<UnityEngine.MeshRenderer>();
            // Every x along the start row is scanned, so the test passes if any cell in that row
            // has walls around it.
            for (int x = 0; x < adapter._dungeonFloor._map._width; x++)
            {
                around.AddRange(adapter._dungeonFloorView.GetWallsAround(new int2(x, start.y)));
            }
            Assert.NotEmpty(around);
        }

        [Fact]
        public void ItemIconsKeepTheirOwnPlaceInTheAtlas()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = DungeonWorld.Make(1, 7);
            var atlas = new UnityEngine.GameObject("Items").AddComponent<UIAtlas>();
            atlas.spriteMaterial = new UnityEngine.Material(UnityEngine.Shader.Find("Unlit/Transparent")) { mainTexture = new UnityEngine.Texture2D(64, 64) };
            atlas.spriteList.Add(new UISpriteData { name = "a", width = 32, height = 32 });
            // With a 64-pixel-wide texture, sprite a at x 0 gives offset 0 and sprite b at x 32
            // gives 32 / 64 = 0.5.
            atlas.spriteList.Add(new UISpriteData { name = "b", x = 32, width = 32, height = 32 });
            run.Game._itemIconAtlas = atlas;
            var a = adapter._dungeonFloorView.CreateItem(new Model.RPG.Items.Item(new Model.RPG.Items.ItemTemplate { _iconId = "a" }));
            var b = adapter._dungeonFloorView.CreateItem(new Model.RPG.Items.Item(new Model.RPG.Items.ItemTemplate { _iconId = "b" }));
            Assert.Equal(0f, a.renderer.material.mainTextureOffset.x);
            Assert.Equal(0.5f, b.renderer.material.mainTextureOffset.x);
            // The reference quad's material must not share the atlas texture object.
            Assert.NotSame(atlas.spriteMaterial.mainTexture, adapter._dungeonFloorView._goRefQuad.renderer.material.mainTexture);
        }

        [Fact]
        public void AFloorMeshWithoutNormalsOrTangentsTakesTilesThatHaveThem()
        {
            var tile = new UnityEngine.Mesh { vertices = new UnityEngine.Vector3[3], normals = new UnityEngine.Vector3[3], tangents = new UnityEngine.Vector4[3], triangles = new[] { 0, 1, 2 } };
            var helper = new Tools.MeshTools.MeshHelperArray(6, 6, false, false);
            helper.AppendFromMesh(tile, 1, UnityEngine.Vector3.zero);
            // Each overload appends the same three-vertex tile once, so the two calls give 6
            // vertices and 6 triangle indices, matching the 6, 6 the helper was built with.
            helper.AppendFromMesh(tile, UnityEngine.Quaternion.identity, UnityEngine.Vector3.zero, UnityEngine.Vector3.one);
            var mesh = new UnityEngine.Mesh();
            helper.CopyToMesh(mesh);
            Assert.Equal(6, mesh.vertexCount);
            Assert.Equal(6, mesh.triangles.Length);
        }

        [Fact]
        public void ARoomFitsWhereItsRowsStayInsideTheMap()
        {
            var map = new Map(15, 11, 1);
            map.SetBorder(Map.Tile.StoneWall);
            var builder = new DungeonBuilderLayout(map, map._rand);
            // IsAreaEmpty is non-public, so it is reached through reflection.
            MethodInfo isAreaEmpty = typeof(DungeonBuilderLayout).GetMethod("IsAreaEmpty", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)isAreaEmpty.Invoke(builder, new object[] { new int2(1, 1), new int2(4, 4) }));
            // The map is 15 by 11, so row 10 is the stone border. An area starting at row 7 that
            // spans 4 rows reaches row 10 and is refused, while one starting at row 1 stays
            // inside.
            Assert.False((bool)isAreaEmpty.Invoke(builder, new object[] { new int2(1, 7), new int2(4, 4) }));
        }

        [Fact]
        public void FloorSettingsTakeTheMonstersInAChestAlsoByTheFieldsName()
        {
            // The key is the settings field's own name, not some other spelling.
            var values = new Dictionary<string, object> { { "NumMonstersInChest", 2 } };
            Assert.Equal(2, DungeonFloorSettings.ReadFromDictionary(values).NumMonstersInChest);
        }

        [Fact]
        public void BossFloorTakesABossRoom()
        {
            using var run = new GameRun();
            DungeonFloorAdapter adapter = DungeonWorld.Make(3, 99, true);

            // On a boss floor, room 1 must be one whose definition name starts with bossroom,
            // compared in lower case.
            DungeonRoom room = adapter._dungeonBuilder.GetRooms[1];
            Assert.StartsWith("bossroom", room._definition._name.ToLower());
            int2 start;
            Assert.True(adapter.GetPositionOfTileType('\b', out start));
            Assert.True(DungeonWorld.Reachable(adapter._dungeonFloor, start, Map.Tile.NextFloor));
        }
    }
}
