/*
 * Builds and tears down the scene for one dungeon floor: the room and corridor geometry, the
 * doors, a visibility overlay and the quads used for characters and items. MakeLevelMapTiles is
 * the entry point and must run before the factory methods, because it creates the root objects,
 * the reference quad and the billboard template they clone. Each room is built either from its
 * layout maps or procedurally from its size, and every wall or corner piece passes through
 * AddRoomItem, which records its renderers by cell for GetWallsAround. Door views and the
 * visibility color map are kept in public fields for other code to read after the build.
 */
using UnityEngine;
using System.Collections.Generic;
using Tools;
using MeshTools = Tools.MeshTools;
using Tools.LevelGenerator;
using Model.RPG.Characters;
using Model.RPG.Items;
using Model.Dungeon;
using View.Dungeon;
using View.Characters;
using Adapter;
using Adapter.Characters;
using Core;
using MathExtension;

namespace View.Dungeon
{
	/// <summary>
	/// Holds the scene objects of the current floor between MakeLevelMapTiles and ClearScene; one
	/// instance is reused across floors, as each build clears the previous roots first.
	/// </summary>
	public class DungeonFloorView
	{
		#region Constructor

		/// <summary>
		/// Builds nothing; the scene objects only exist once MakeLevelMapTiles has run.
		/// </summary>
		public DungeonFloorView()
		{
		}

		#endregion

		#region ClearScene
		
		/// <summary>
		/// Destroys the map root and the character root together, but only when the map root is
		/// set, so a second call with nothing built does nothing. With immediate set,
		/// DestroyImmediate removes them within the same frame; otherwise Destroy defers removal to
		/// the end of the frame.
		/// </summary>
		public void ClearScene(bool immediate = false)
		{
			if (_goRootMap != null)
			{
				if (immediate)
				{
					GameObject.DestroyImmediate(_goRootMap);
					GameObject.DestroyImmediate(_goRootCharacter);
				}
				else
				{
					GameObject.Destroy( _goRootMap );
					GameObject.Destroy( _goRootCharacter );
				}
				
				_goRootMap = null;
			}
		}

		#endregion

		#region RoomLayout WIP
		
		/// <summary>
		/// Rebuilds the whole floor in a fixed order: clear, create roots and templates, build
		/// every room and corridor, place doors, hand doors and rooms to the floor model, then
		/// build the visibility overlay. Randomness comes from both floor._map._rand and
		/// UnityEngine.Random, so the same floor can look different between builds.
		/// </summary>
		public void MakeLevelMapTiles( AbstractDungeonBuilder builder, DungeonFloor floor)
		{
			int width = floor._map._width;
			int height = floor._map._height;
			
			
			// Clearing immediately rather than deferred keeps the old roots from living alongside
			// the new ones created just below.
			ClearScene(true);
			
			// root of dungeon
			_goRootMap = new GameObject();
			_goRootMap.name = "Cavern Level";
			
			// root of characters
			_goRootCharacter = new GameObject();
			_goRootCharacter.name = "Fighters and Beasts";
	

			// Published before any character view is created, so adapters parent their objects
			// under this floor's character root.
			MasterAdapter.FloorRootTransform = _goRootCharacter.transform;
			
			// The reference quad is a child of the character root, so ClearScene destroys it along
			// with the root; Unity's overloaded null check then reports it as null and it is
			// rebuilt here.
			if ( _goRefQuad == null )
			{
				GameObject goqad = GameObject.CreatePrimitive(PrimitiveType.Quad);
				goqad.transform.position = new Vector3(-1000, -1000, -1000 );
				goqad.renderer.material = (Material) Resources.Load("GFX/Things");
				// remove the collider... not needed on this asset
				MeshCollider mc = goqad.GetComponent<MeshCollider>();
				GameObject.DestroyImmediate(mc);
				// reorient the prim
				MeshFilter quadFilter = goqad.GetComponent<MeshFilter>();
				Vector3[] v = quadFilter.mesh.vertices;
				// Swapping each vertex's y and z moves the built-in quad from the XY plane into
				// the XZ plane, so it lies flat on the floor.
				for (int ii = 0; ii < v.Length; ii++)
				{
					Vector3 p = v[ii];
					float t=p.z;p.z=p.y;p.y=t;
					v[ii] = p;
				}
				quadFilter.mesh.vertices = v;
			
				_goRefQuad = goqad;
				_goRefQuad.transform.parent = _goRootCharacter.transform;
				_goRefQuad.name = ".ReferenceQuad";
				// Kept inactive at an out-of-view position; CreateQuad clones it and activates
				// each clone.
				_goRefQuad.SetActive(false);
			}
			{
				// A fresh billboard template is made on every build and handed to the character
				// adapter; CreateItem also clones it for item icons.
				GameObject goqad = GameObject.CreatePrimitive(PrimitiveType.Quad);
				goqad.transform.position = new Vector3(-1000, -1000, -1000 );
				goqad.renderer.material = (Material) Resources.Load("GFX/Things");
				goqad.transform.parent = _goRootCharacter.transform;
				goqad.name = ".billboard";
				goqad.SetActive(false);
				// remove the collider... not needed on this asset
				MeshCollider mc = goqad.GetComponent<MeshCollider>();
				GameObject.DestroyImmediate(mc);
				
				MasterDungeonCharacterAdapter.TemplateCharacterStatusBar = goqad;
			}

			GameObject floorLayout = new GameObject("Floor Layout");
			floorLayout.transform.parent = _goRootMap.transform;
			
			
			// Door views and wall renderers are keyed by map cell and rebuilt from scratch for
			// each floor.
			_dungeonDoors = new Dictionary<int2, DungeonDoorView>();
			
			_wallMeshRenderers = new Dictionary<int2, List<MeshRenderer>>();
			// Rooms come first, then corridors; this combined list is also what floor.SetRooms
			// receives.
			List<DungeonRoom> layoutRooms = new List<DungeonRoom>();
			layoutRooms.AddRange( builder.GetRooms );
			layoutRooms.AddRange( builder.GetCorridors );
			for (int idx = 0; idx < layoutRooms.Count; idx++)
			{
				DungeonRoom room = layoutRooms[idx];
				// A room with zero width or height produces no objects.
				if (room._size.x == 0 || room._size.y == 0) continue;
				
				GameObject root_room = new GameObject();
				root_room.name = (room._layout != null) ? root_room.name = room._layout._name : string.Empty;
				root_room.transform.parent = floorLayout.transform;
				
				// Rooms with both a layout and a definition are built from layout maps; all others
				// get a random floor, walls with door gaps and corners chosen by whether they are
				// corridors.
				if ( HasRoomLayoutExpander(room) ) 
				{
					AddRoomFloorLayout(room, floor, root_room );
					AddRoomWallsLayout(room, root_room );
					AddRoomFloorItems(room, floor, root_room );
					AddRoomWallItems(room, floor, root_room );
				}
				else
				{
					AddRoomFloor(room, floor, root_room );
					
					AddRoomWallsWithDoorGap(room, floor, root_room );
					
					if ( room.IsCorridor )
					{
						AddCorridorCorners(room, floor, root_room);
					}
					else
					{
						AddRoomCorners(room, root_room);
					}
				}
			}
			

			// lets add doors
			List<DungeonDoor> doors = builder.GetDoors;
			for (int i = 0; i < doors.Count; i++)
			{
				DungeonDoor door = doors[i];
				// A horizontal passage rotates the door piece by one quarter turn (90 degrees);
				// otherwise it keeps rotation 0.
				GameObject part = AddRoomPart(floorLayout, door._partName, door._position, (door._horizontalPassage ? 1 : 0));
				part.name = "Door #" + i + "  (" + door._position + " " + (door._big ? "big " : "small ") + door._partName + ")";
				DungeonDoorView door_view = part.GetComponent<DungeonDoorView>();
				// Only door pieces that carry a DungeonDoorView are registered; Dictionary.Add
				// throws if two such doors share a position.
				if ( door_view != null )
				{
					door_view.SetOpenHorizontal = true;
					door_view.SetSeeThrough = (door._tile == Map.Tile.DirtFloor);
					_dungeonDoors.Add( door._position, door_view );
				}
			}
			floor.SetDoors( doors );
			floor.SetRooms( layoutRooms );
			

			// Scales the camera background from the 0..1 range to 0..255 for the byte channels,
			// e.g. a red of 0.2 becomes 51.
			Color tile_color = UnityEngine.Camera.main.backgroundColor*255.0f;
			Color32 default_color_32 = new Color32((byte)tile_color.r, (byte)tile_color.g, (byte)tile_color.b, Color32Map.Visibility.Unknown );
			_visibilityColorMap = new Color32Map(floor._map);
			// Every cell starts as the background color with the Unknown visibility alpha before
			// the first visibility update.
			_visibilityColorMap.ClearValue( default_color_32 );
			_visibilityColorMap.UpdateVisibilityMap();
			
			
			// Tiles sit on integer centers, so a map 10 wide spans -0.5 to 9.5 and its center is
			// 0.5*10-0.5 = 4.5; the quad is then scaled to width by height.
			GameObject goVisMap = CreateQuad("Map.Visibility", ' ', 0.5f * width - 0.5f, 0.5f * height - 0.5f, Game.DepthPosition.VisibilityMap);
			goVisMap.transform.parent = _goRootMap.transform;
			goVisMap.transform.localScale = new Vector3(width, height, height);
			goVisMap.renderer.material = new Material( Shader.Find("Unlit/Transparent") );
			goVisMap.renderer.material.mainTexture = _visibilityColorMap.GetVisibilityTexture;
			goVisMap.layer = LayerMask.NameToLayer("TransparentFX");
			goVisMap.SetActive( false );
			
			// the visibility map is a transparent tiled quad with a copy offset by a distance relative to the map height, allowing occluded and explored tiles to be seen...
			float dim = Game.Instance._gameCamera._visibilityMapDistance * height;
			// The copy is a child of the main visibility quad and moves up by dim along the world
			// y axis.
			GameObject goVisSub_Top = (GameObject) Object.Instantiate(goVisMap);
			goVisSub_Top.transform.parent = goVisMap.transform;
			goVisSub_Top.transform.position = goVisMap.transform.position + new Vector3(0, dim, 0);
			// The copy gets the next render queue value, so it draws after the main quad.
			goVisMap.renderer.material.renderQueue = 4100;
			MeshFilter mf = goVisMap.renderer.GetComponent<MeshFilter>();
			mf.mesh.bounds = new Bounds(Vector3.zero, Vector3.one);
			goVisSub_Top.renderer.material.renderQueue = 4101;
			mf = goVisSub_Top.renderer.GetComponent<MeshFilter>();
			mf.mesh.bounds = new Bounds(Vector3.zero, Vector3.one);

		}

		/// <summary>
		/// True only when the room has both a layout and a definition; AddRoomWallsLayout and the
		/// item methods dereference both.
		/// </summary>
		private bool HasRoomLayoutExpander( DungeonRoom room )
		{
			if ( room._layout == null ) 
			{
				return false;
			}
			if ( room._definition == null ) 
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Passes straight through to AddRoomItem.
		/// </summary>
		public GameObject AddRoomPart(GameObject parent, string symbol, int2 p, int rotate )
		{
			GameObject tile = AddRoomItem(parent, symbol, p, rotate );
			return tile;
		}
		/// <summary>
		/// Instantiates a part from the current dungeon asset pool, places it at cell p under
		/// parent and turns it by rotate quarter turns around the y axis, e.g. rotate 3 gives 270
		/// degrees.
		/// </summary>
		public GameObject AddRoomItem(GameObject parent, string symbol, int2 p, int rotate ) 
		{
			GraphicAssetPool asset = Game.Instance._currentDungeonAssetPool;
			float angle = (rotate * 90.0f);
			if ( symbol == "wall" )
			{
				// Random.Range with ints excludes the upper bound, so this picks wall01, wall02 or
				// wall03.
				symbol = "wall0" + Random.Range(1,4);
			}
			GameObject part = asset.CreateGraphicAssetByID( symbol );
			if ( part == null )
			{
				Debug.LogWarning("room item " + symbol + " not found.");
				// A missing asset is logged and replaced by the plain floor piece, so callers
				// always receive an object.
				part = asset.CreateGraphicAssetByID("floor");
			}
			part.transform.parent = parent.transform;
			part.transform.localPosition = ModelToView.GetVector3(p);
			part.transform.localRotation *= Quaternion.Euler( 0.0f, angle, 0.0f );
			// Walls, wall cavities and corners are recorded by cell for GetWallsAround.
			if ( symbol.StartsWith("wall") || symbol.StartsWith("corner") )
			{
				if ( !_wallMeshRenderers.ContainsKey(p) )
				{
					_wallMeshRenderers[p] = new List<MeshRenderer>();
				}
				_wallMeshRenderers[p].AddRange( part.GetComponentsInChildren<MeshRenderer>() );
			}
			
			return part;
		}
		
		/// <summary>
		/// Filled by AddRoomItem and read by GetWallsAround; several pieces on one cell add to the
		/// same list.
		/// </summary>
		private Dictionary<int2, List<MeshRenderer>> _wallMeshRenderers = new Dictionary<int2, List<MeshRenderer>>();
		/// <summary>
		/// Index 0 is the cavity itself, 1 and 2 are optional slabs, and indices 3 and up are the
		/// extra pieces picked at random in AddRoomWallsWithDoorGap.
		/// </summary>
		private string[] wallcavitysymbols = new string[] { "wall_cavity",
			"wall_cavity_slab_01", 
			"wall_cavity_slab_02",
			"wall_cavity_spiderwebs",
			"wall_cavity_spiderwebs_left", 
			"wall_cavity_spiderwebs_right",
			"wall_cavity_spiderweb_left" 
		};
		

		/// <summary>
		/// Places wall and structure pieces from the room's "layout" map, turned by the "rotation"
		/// map and filtered by the "maptile" map, with cell coordinates offset by the room
		/// position.
		/// </summary>
		private void AddRoomWallsLayout(DungeonRoom room, GameObject parent )
		{
			DungeonRoomLayout.LayoutMap layout = room._layout.GetLayout("layout");
			DungeonRoomLayout.LayoutMap rotation = room._layout.GetLayout("rotation");
			DungeonRoomLayout.LayoutMap maptile = room._layout.GetLayout("maptile");
			
			int2 p = new int2();
			for (p.y = 0; p.y < layout._height; p.y++)
			{
				for (p.x = 0; p.x < layout._width; p.x++)
				{
					char char_cell = layout.GetCellValue(p);
					if ( char_cell == ' ' )
					{
						continue;
					}
					
					char char_map = maptile.GetCellValue(p);
					// Cells marked d, D, x or X in the maptile get no piece here unless their
					// layout character is '=' or '-'.
					if ( (char_cell != '=' && char_cell != '-') && (char_map == 'd' || char_map == 'D' || char_map == 'x' || char_map == 'X') )
					{
						continue;
					}
				
					// The rotation map stores digit characters; subtracting 48 (the code of '0')
					// turns '0'..'3' into 0..3.
					int rot = rotation.GetCellValue(p)-48;
				
					int2 pos = room._position + p;
					string symbolName = string.Empty;
					// A layout character is first looked up in the builder's shared part names;
					// failing that, a digit indexes the definition's own parts, e.g. '2' selects
					// _parts[2].
					if ( AbstractDungeonBuilder.LayoutToPartName.ContainsKey( char_cell ) )
					{
						symbolName = AbstractDungeonBuilder.LayoutToPartName[ char_cell ];
					}
					else if ( room._definition._parts != null )
					{
						int idx = (int)char_cell-(int)'0';
						if ( idx >= 0 && idx < room._definition._parts.Length ) 
						{
							symbolName = room._definition._parts[ idx ];
						}
					}
					if ( symbolName == string.Empty )
					{
						continue;
					}
				
					AddRoomPart( parent, symbolName, pos, rot );
				}
			}
		}
		
		/// <summary>
		/// Adds floor decorations and marks each decorated cell Solid in the floor map; it returns
		/// at once when the definition lists no floor items.
		/// </summary>
		private void AddRoomFloorItems(DungeonRoom room, DungeonFloor floor, GameObject parent )
		{
			DungeonRoomLayout.LayoutMap layout = room._layout.GetLayout("layout");
			DungeonRoomLayout.LayoutMap maptile = room._layout.GetLayout("maptile");
			DungeonRoomLayout.LayoutMap rotation = room._layout.GetLayout("rotation");

			DungeonRoomLayout.LayoutMap flooritem_map = room._layout.GetLayoutIfExist("floordeco");

			string[] flooritems = null;
			if ( (room._definition._flooritems != null) && (room._definition._flooritems.Length > 0) )
			{
				flooritems = room._definition._flooritems;
			}
			else
			{
				return;
			}
			
			
			int2 p = new int2();
			int counter = 0;
			for (p.y = 0; p.y < layout._height; p.y++)
			{
				// Border rows and columns of the layout are excluded from random placement; the
				// overlay path below ignores this flag.
				bool include_y = (p.y != 0) && (p.y != (layout._height-1));
				for (p.x = 0; p.x < layout._width; p.x++)
				{
					bool include = include_y && (p.x != 0) && (p.x != (layout._width-1));
				
					char char_cell = layout.GetCellValue(p);
					int2 pos = room._position + p;
					
					bool included = false;
				
					// based on overlay, we'll just use that... else randomize if deselected first
					if ( flooritem_map != null )
					{
						// A digit in the "floordeco" overlay selects that floor item; any other
						// character falls outside 0..Length-1 and places nothing.
						char c = flooritem_map.GetCellValue( p );
						int idx = (int)c-(int)'0';
						included = (idx >= 0 && idx < flooritems.Length);
						if ( included )
						{
							int rot = rotation.GetCellValue(p)-48;
							// Rotations below zero, as from a blank rotation cell, are clamped to
							// 0.
							AddRoomPart( parent, flooritems[idx], pos, (rot<0)?0:rot );
						}
					}
					else if ( include )
					{
						// make sure the cell isn't surrounded by doors or exits, and we don't have too many items...
						if ( char_cell == ' ' && counter < 1 )
						{
							included = AddFloorItems( floor, parent, flooritems, maptile, pos, p );
							if ( included ) counter++;
						}
					}
					if ( included )
					{
						floor._map.SetCell( pos, Map.Tile.Solid );
					}
				}
			}
		}
		
		/// <summary>
		/// Adds wall decorations, either where the "walldeco" overlay asks for them or at random
		/// along '-' cells.
		/// </summary>
		private void AddRoomWallItems(DungeonRoom room, DungeonFloor floor, GameObject parent )
		{
			DungeonRoomLayout.LayoutMap layout = room._layout.GetLayout("layout");
			DungeonRoomLayout.LayoutMap rotation = room._layout.GetLayout("rotation");
			DungeonRoomLayout.LayoutMap walldeco_map = room._layout.GetLayoutIfExist("walldeco");
			
			int wallitem_idx = -1;
			string[] wallitems = null;
			if ( (room._definition._wallitems != null) && (room._definition._wallitems.Length > 0) )
			{
				// One wall item is chosen per room, so every random decoration in this room uses
				// the same piece.
				wallitem_idx = floor._map._rand.Next( room._definition._wallitems.Length );
				wallitems = room._definition._wallitems;
			}
			else
			{
				return;
			}

			
			int2 p = new int2();
			for (p.y = 0; p.y < layout._height; p.y++)
			{
				for (p.x = 0; p.x < layout._width; p.x++)
				{
					char char_cell = layout.GetCellValue(p);
					
					int2 pos = room._position + p;

					int deco_idx = -1;
					if ( walldeco_map != null )
					{
						// Overlay digits select an item directly; non-digit characters give an
						// index outside the range check below and are skipped.
						deco_idx = walldeco_map.GetCellValue(p)-48;
					}
					else
					if ( char_cell == '-' ) // wall
					{
						// Next(100) returns 0..99, so values 0..24 give a 25 percent chance per
						// wall cell.
						int d = floor._map._rand.Next(100);
						if ( d < 25 )
						{
							deco_idx = wallitem_idx;
						}
					}

					if ( deco_idx >= 0 && deco_idx < wallitems.Length )
					{
						int rot = rotation.GetCellValue(p)-48;
						string wallitem = wallitems[ deco_idx ];
						AddRoomPart( parent, wallitem, pos, rot );
					}
					
				}
			}
		}
		
		/// <summary>
		/// Tries to place one random floor item at position with a 10 percent chance (r in 0..9),
		/// returning true only when it placed one.
		/// </summary>
		private bool AddFloorItems( DungeonFloor floor, GameObject parent, string[] flooritems, DungeonRoomLayout.LayoutMap maptile, int2 position, int2 p )
		{
			int r = floor._map._rand.Next(100);
			if ( r < 10 )
			{
				// the cell is free only if no neighbouring cell is a door or an exit
				bool free = true;
				// Walks every direction from N up to but not including NONE, checking the
				// neighbouring maptile cell for the door and exit markers.
				for (int2.DirectionName d = int2.DirectionName.N; d < int2.DirectionName.NONE; d++)
				{
					char maptile_cell = maptile.GetCellValue(p + int2.GetDirection(d));

					if ( maptile_cell == 'D' || maptile_cell == 'd' || maptile_cell == 'X' || maptile_cell == 'x' )
					{
						free = false;
					}
				}
				
				// something will be placed in this cell...
				if ( free )
				{
					r = floor._map._rand.Next(flooritems.Length);
					// Floor items placed this way always use rotation 0.
					AddRoomPart(parent, flooritems[r], position, 0 );
					floor._map.SetCell( position, Map.Tile.Solid );
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Builds the four walls of a procedural room from position to position + size, leaving
		/// gaps at doors and swapping about a quarter of wall cells for cavities. The top and
		/// bottom walls take rotations 0 and 2, the left and right walls 1 and 3; the corner cells
		/// at index 0 and size are left to the corner methods.
		/// </summary>
		private void AddRoomWallsWithDoorGap(DungeonRoom room, DungeonFloor floor, GameObject parent)
		{
			// part of walls = "wall"
			string sWall = "wall"; 
			
			int2 w1, w2;
			int2 d1, d2;
			d1 = d2 = int2.zero;
			// d1 and d2 hold the skipped range on the top and bottom rows. A later non-wall cell
			// overwrites an earlier one, so only the last one found counts. Example: the last
			// non-wall cell is a door at x = 3, so d1 = (2,4) and x = 2, 3 and 4 get no wall; a
			// non-door opening at x = 3 gives (3,3).
			for (int x = 1; x < room._size.x; x++)
			{
				//** first row of wall
				w1 = new int2(room._position.x + x, room._position.y);
				if ( floor._map.GetCell(w1.x, w1.y) != Map.Tile.DirtWall )
				{
					d1 = floor.HasDoorAtPosition( w1 ) ? new int2(x-1,x+1) : new int2(x,x);
				}
				//** last row of wall
				w1.y += room._size.y;
				if ( floor._map.GetCell(w1.x, w1.y) != Map.Tile.DirtWall )
				{
					d2 = floor.HasDoorAtPosition( w1 ) ? new int2(x-1,x+1) : new int2(x,x);
				}
			}
			
			// compute cavity
			int wallCavityMap = 0;
			for (int x = 1; x < room._size.x; x++)
			{
				w1 = new int2(room._position.x + x, room._position.y);
				// Next(100) <= 25 is true for 26 of the 100 values; the bit at x marks this column
				// as a cavity on both the top and bottom rows, and no plain wall goes there.
				if ( floor._map._rand.Next(100) <= 25 )
				{
					wallCavityMap |= (1<<x);
				}
				else
				{
					if ( x < d1.x || x > d1.y )
					{
						AddRoomPart(parent, sWall, w1, 0 );
					}
					
					w1.y += room._size.y;
					if ( x < d2.x || x > d2.y )
					{
						AddRoomPart(parent, sWall, w1, 2 );
					}
				}
			}		
			for (int x = 1; x < room._size.x; x++)
			{
				bool bUseWC = (wallCavityMap & (1<<x)) != 0;
				if ( bUseWC )
				{
					w1 = new int2(room._position.x + x, room._position.y);
					w2 = w1 + new int2(0, room._size.y);
					
					if ( x < d1.x || x > d1.y )
					{
						AddRoomPart(parent, wallcavitysymbols[0], w1, 0 );
						// Each slab piece is added independently with a one in three chance.
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[1], w1, 0);
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[2], w1, 0);
						int wch = floor._map._rand.Next(wallcavitysymbols.Length);
						// wch runs over 0..6, so 4 of the 7 values add one of the extra pieces
						// from index 3 on.
						if ( wch >= 3 && wch < wallcavitysymbols.Length ) AddRoomItem(parent, wallcavitysymbols[wch], w1, 0);
					}

					if ( x < d2.x || x > d2.y )
					{
						AddRoomPart(parent, wallcavitysymbols[0], w2, 2 );
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[1], w2, 2);
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[2], w2, 2);
						int wch = floor._map._rand.Next(wallcavitysymbols.Length);
						if ( wch >= 3 && wch < wallcavitysymbols.Length ) AddRoomItem(parent, wallcavitysymbols[wch], w2, 2);
					}
				}
			}

			// Same gap and cavity passes for the left and right columns, indexed by y.
			d1 = d2 = int2.zero;
			for (int y = 1; y < room._size.y; y++)
			{
				w1 = new int2(room._position.x, room._position.y + y);
				if ( floor._map.GetCell(w1.x, w1.y) != Map.Tile.DirtWall )
				{
					d1 = floor.HasDoorAtPosition( w1 ) ? new int2(y-1,y+1) : new int2(y,y);
				}
				w1.x += room._size.x;
				if ( floor._map.GetCell(w1.x, w1.y) != Map.Tile.DirtWall )
				{
					d2 = floor.HasDoorAtPosition( w1 ) ? new int2(y-1,y+1) : new int2(y,y);
				}
			}
			wallCavityMap = 0;
			for (int y = 1; y < room._size.y; y++)
			{
				w1 = new int2(room._position.x, room._position.y + y);
				w2 = w1 + new int2(room._size.x, 0);
				if ( floor._map._rand.Next(100) <= 25 )
				{
					wallCavityMap |= (1<<y);
				}
				else
				{
					if ( y < d1.x || y > d1.y )
					{
						AddRoomPart(parent, sWall, w1, 1 );
					}
					
					w1.x += room._size.x;
					if ( y < d2.x || y > d2.y )
					{
						AddRoomPart(parent, sWall, w1, 3 );
					}
				}
			}		
			for (int y = 1; y < room._size.y; y++)
			{
				bool bUseWC = (wallCavityMap & (1<<y)) != 0;
				if ( bUseWC )
				{
					w1 = new int2(room._position.x, room._position.y + y);
					w2 = w1 + new int2(room._size.x, 0);
					
					if ( y < d1.x || y > d1.y )
					{
						AddRoomPart(parent, wallcavitysymbols[0], w1, 1 );
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[1], w1, 1);
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[2], w1, 1);
						int wch = floor._map._rand.Next(wallcavitysymbols.Length);
						if ( wch >= 3 && wch < wallcavitysymbols.Length ) AddRoomItem(parent, wallcavitysymbols[wch], w1, 1);
					}
					
					if ( y < d2.x || y > d2.y )
					{
						AddRoomPart(parent, wallcavitysymbols[0], w2, 3 );
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[1], w2, 3);
						if (floor._map._rand.Next(3) == 0) AddRoomPart(parent, wallcavitysymbols[2], w2, 3);
						int wch = floor._map._rand.Next(wallcavitysymbols.Length);
						if ( wch >= 3 && wch < wallcavitysymbols.Length ) AddRoomItem(parent, wallcavitysymbols[wch], w2, 3);
					}
				}
			}
		}

		/// <summary>
		/// Places one corner piece at each of the room's four outer cells, turned 0 top-left, 1
		/// bottom-left, 2 bottom-right and 3 top-right.
		/// </summary>
		private void AddRoomCorners(DungeonRoom room, GameObject parent)
		{
			// part of corners = "corner"
			string sCorner = "corner"; // part of corners = "corner"
			
			int2 cornerTopLeft = new int2(room._position.x, room._position.y);
			AddRoomPart(parent, sCorner, cornerTopLeft, 0);
			int2 cornerBotLeft = new int2(room._position.x, room._position.y + room._size.y);
			AddRoomPart(parent, sCorner, cornerBotLeft, 1);
			int2 cornerBotRigt = new int2(room._position.x + room._size.x, room._position.y + room._size.y);
			AddRoomPart(parent, sCorner, cornerBotRigt, 2);
			int2 cornerTopRigt = new int2(room._position.x + room._size.x, room._position.y);
			AddRoomPart(parent, sCorner, cornerTopRigt, 3);
		}
		
		/// <summary>
		/// Chooses corner pieces for the two ends of a corridor, whose long axis is decided by
		/// comparing its size. Each end is tested at its middle cell: a DirtWall there means the
		/// end is closed, so the closed corner piece is used; otherwise the open "corner outer"
		/// piece is used.
		/// </summary>
		private void AddCorridorCorners(DungeonRoom room, DungeonFloor floor, GameObject parent)
		{
			// part of corners = "corner"
			string sCorridorCorner = "corner"; // part of corners = "corner"
			string sInnerCorner = "corner outer";
			string sWall = "wall";
			
			string symbol = sInnerCorner;
			
			Map.Tile tile;
			bool add_outer_walls, door_present;
			int r;
			int2 pos, test_pos;
			
			// horizontal-ish
			if ( room._size.x > room._size.y )
			{
				// left
				test_pos = new int2(room._position.x, room._position.y + (room._size.y>>1));
				tile = floor._map.GetCell(test_pos.x, test_pos.y);
				add_outer_walls = (tile == Map.Tile.DirtWall);
				door_present = floor.HasDoorAtPosition(test_pos);
				// special case... corners by doors
				if ( door_present )
				{
					DungeonDoor d = floor.GetDoorAtPosition( test_pos );
					// A door only counts when the corridor and both rooms it joins share one
					// direction; otherwise the corners are placed as if there were no door.
					door_present = (room._direction == d._roomA._direction && room._direction == d._roomB._direction);
				}
				symbol = (add_outer_walls) ? sCorridorCorner : sInnerCorner;
				// At the left end a counted door means no corner pieces at all.
				if ( !door_present )
				{
					r = (add_outer_walls) ? 0 : 3;
					pos = new int2(room._position.x, room._position.y);
					AddRoomPart( parent, symbol, pos, r ); // top-left
					r = (add_outer_walls) ? 1 : 2;
					pos = new int2(room._position.x, room._position.y + room._size.y);
					AddRoomPart( parent, symbol, pos, r ); // bottom-left
				}
								
				// right
				test_pos = new int2(room._position.x + room._size.x, room._position.y + (room._size.y>>1));
				tile = floor._map.GetCell(test_pos.x, test_pos.y);
				add_outer_walls = (tile == Map.Tile.DirtWall);
				door_present = floor.HasDoorAtPosition(test_pos);
				// special case... corners by doors
				if ( door_present )
				{
					DungeonDoor d = floor.GetDoorAtPosition( test_pos );
					door_present = (room._direction == d._roomA._direction && room._direction == d._roomB._direction);
				}
				symbol = (add_outer_walls) ? sCorridorCorner : sInnerCorner;
				// At the right end a counted door swaps the corners for wall pieces. For an open
				// end with a door the rotations become 2 bottom-right and 0 top-right; for an open
				// end without one they become 1 and 0.
				if ( door_present ) symbol = sWall;
				
				r = (add_outer_walls) ? 2 : (door_present) ? 2 : 1;
				pos = new int2(room._position.x + room._size.x, room._position.y + room._size.y);
				AddRoomPart( parent, symbol, pos, r ); // bottom-right
				r = (add_outer_walls) ? 3 : (door_present) ? 0 : 0;
				pos = new int2(room._position.x + room._size.x, room._position.y);
				AddRoomPart( parent, symbol, pos, r ); // top-right
			}
			// vertical-ish
			else
			{
				// top
				test_pos = new int2(room._position.x + (room._size.x>>1), room._position.y);
				tile = floor._map.GetCell(test_pos.x, test_pos.y);
				add_outer_walls = (tile == Map.Tile.DirtWall);
				door_present = floor.HasDoorAtPosition(test_pos);
				// special case... corners by doors
				if ( door_present )
				{
					DungeonDoor d = floor.GetDoorAtPosition( test_pos );
					door_present = (room._direction == d._roomA._direction && room._direction == d._roomB._direction);
				}
				symbol = (add_outer_walls) ? sCorridorCorner : sInnerCorner;
				// The top end mirrors the left end: open ends turn the pieces 1 and 2 instead of 0
				// and 3.
				if ( !door_present )
				{
					r = (add_outer_walls) ? 0 : 1;
					pos = new int2(room._position.x, room._position.y);
					AddRoomPart( parent, symbol, pos, r ); // top-left
					r = (add_outer_walls) ? 3 : 2;
					pos = new int2(room._position.x + room._size.x, room._position.y);
					AddRoomPart( parent, symbol, pos, r ); // top-right
				}
								
				// bottom
				test_pos = new int2(room._position.x + (room._size.x>>1), room._position.y + room._size.y);
				tile = floor._map.GetCell(test_pos.x, test_pos.y);
				add_outer_walls = (tile == Map.Tile.DirtWall);
				door_present = floor.HasDoorAtPosition(test_pos);
				// special case... corners by doors
				if ( door_present )
				{
					DungeonDoor d = floor.GetDoorAtPosition( test_pos );
					door_present = (room._direction == d._roomA._direction && room._direction == d._roomB._direction);
				}
				symbol = (add_outer_walls) ? sCorridorCorner : sInnerCorner;
				// The bottom end mirrors the right end, with walls replacing the corners when a
				// door counts.
				if ( door_present ) symbol = sWall;
				
				r = (add_outer_walls) ? 2 : (door_present) ? 3 : 3;
				pos = new int2(room._position.x + room._size.x, room._position.y + room._size.y);
				AddRoomPart( parent, symbol, pos, r ); // bottom-right
				r = (add_outer_walls) ? 1 : (door_present) ? 1 : 0;
				pos = new int2(room._position.x, room._position.y + room._size.y);
				AddRoomPart( parent, symbol, pos, r ); // bottom-left
			}
		}

		/// <summary>
		/// Layout rooms get the same random floor as procedural rooms.
		/// </summary>
		private void AddRoomFloorLayout(DungeonRoom room, DungeonFloor floor, GameObject parent )
		{
			AddRoomFloor(room, floor, parent);
		}
		
		/// <summary>
		/// Merges the floor tiles of a room into one mesh in two passes. The first picks a tile for
		/// each cell and sums vertex and triangle counts to size the helper; the second appends
		/// each mesh. A room of size 4 by 3 covers 5 by 4 = 20 cells, since both edges are
		/// included.
		/// </summary>
		private void AddRoomFloor(DungeonRoom room, DungeonFloor floor, GameObject parent )
		{
			GraphicAssetPool asset = Game.Instance._currentDungeonAssetPool;

			//setup for floor tiles
			MeshTools.MeshHelperArray meshfloor;
			//	ge a list of all floor tiles to be used in refactored mesh
			//	store triangle count and vertice count of each converted tile
			
			int[] fullmap = new int[ ((1+room._size.x)*(1+room._size.y)) ];
			int i;
			
			// find out needed meshfloor size and write down the used tiles
			int tile_vertice_count = 0;
			int tile_triangle_count = 0;
			List<Mesh> meshes = new List<Mesh>( fullmap.Length );
			i = 0;
			for (int j = 0; j <= room._size.y; j++)
			{
				for (int k = 0; k <= room._size.x; k++)
				{
					// Random.Range(0,100) gives 0..99, so the thresholds give the stated
					// percentages, e.g. 45..77 is 33 values for floor02.
					int ti = Random.Range(0,100);
					if      (ti<45) ti = 1; // using floor01 - 45%
					else if (ti<78) ti = 2; // floor02 - 33%
					else if (ti<92) ti = 3; // floor03 - 14%
					else            ti = 4; // floor04 - 8%
					fullmap[i] = ti;
					
					string meshname = "floor0"+ti;
					GameObject tilego = asset.GetGraphicAssetByID(meshname);
					MeshFilter mf = tilego.GetComponent<MeshFilter>();
					if ( mf != null )
					{
						Mesh mesh = mf.mesh;
						tile_vertice_count += mesh.vertexCount;
						tile_triangle_count += mesh.triangles.Length;
						meshes.Add( mesh );
					}
					else
					{
						// A null entry keeps the mesh list aligned with fullmap, so index i
						// matches in the second pass.
						meshes.Add( null );
					}
					i++;
				}
			}
			meshfloor = new MeshTools.MeshHelperArray( tile_triangle_count, tile_vertice_count, true, true );
			
			// process all fullmap tiles
			i = 0;
			for (int j = 0; j <= room._size.y; j++)
			{
				for (int k = 0; k <= room._size.x; k++)
				{
					string meshname = "floor0"+fullmap[i];
					int2 tilepos = room._position + new int2(k, j);
					// Each cell gets a random quarter-turn rotation 0..3.
					int ri = Random.Range(0,4);
					
					// Converted to world space through the parent, since the merged mesh is
					// written into an object with no offset of its own.
					Vector3 pos = parent.transform.TransformPoint( ModelToView.GetVector3(tilepos) );
					// add mesh to floor mesh helper
					Mesh mesh = meshes[i];
					if ( mesh == null )
					{
						// Tiles without a MeshFilter cannot be merged, so they are placed as
						// separate objects instead.
						AddRoomItem(parent, meshname, tilepos, ri );
					}
					else
					{
						// our custom mesh
						meshfloor.AppendFromMesh( mesh, ri, pos );
					}
					
					i++;
				}
			}
			
			// just need a object to hold the meshfloor
			GameObject go = asset.CreateGraphicAssetByID( "floor" );
			go.transform.parent = parent.transform;
			meshfloor.CopyToMesh( go.GetComponent<MeshFilter>().mesh );
			go.GetComponent<MeshRenderer>().castShadows = false; // gfx is terrible performance when shadow-casting is enabled
		}
		
		/// <summary>
		/// Appends five quads of a box to meshhelper, each with its own four vertices, normal and
		/// the same UV rectangle from uv to uv + duv. d.z is negated first and used as the y
		/// extent, while d.y gives the z extent; there are faces for normals -z, -y, +x, +y and -x.
		/// </summary>
		private void AddBox(ref MeshTools.MeshHelper meshhelper, Vector3 v, Vector3 d, Vector2 uv, Vector2 duv )
		{
			d.z = -d.z;
			Vector3 normal = new Vector3(0,0,-1);
			meshhelper.AddVertex(v + new Vector3(0,d.z,  0), normal);
			meshhelper.AddVertex(v + new Vector3(d.x,d.z,0), normal);
			meshhelper.AddVertex(v + new Vector3(d.x,d.z,d.y), normal);
			meshhelper.AddVertex(v + new Vector3(0,d.z,d.y), normal);
			
			meshhelper.AddUVCoord( uv );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, 0.0f ) );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, duv.y ) );
			meshhelper.AddUVCoord( uv + new Vector2( 0, duv.y ) );
			
			meshhelper.AddLastVerticesAsQuad();
			
			
			normal = new Vector3(0,-1,0);
			meshhelper.AddVertex(v + new Vector3(0,d.z,0),   normal);
			meshhelper.AddVertex(v + new Vector3(0,0,0),   normal);
			meshhelper.AddVertex(v + new Vector3(d.x,0,0),   normal);
			meshhelper.AddVertex(v + new Vector3(d.x,d.z,0), normal);
			
			meshhelper.AddUVCoord( uv );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, 0.0f ) );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, duv.y ) );
			meshhelper.AddUVCoord( uv + new Vector2( 0, duv.y ) );
			
			meshhelper.AddLastVerticesAsQuad();


			
			normal = new Vector3(1,0,0);
			meshhelper.AddVertex(v + new Vector3(d.x,d.z,0),normal);
			meshhelper.AddVertex(v + new Vector3(d.x,0,0),  normal);
			meshhelper.AddVertex(v + new Vector3(d.x,0,d.y),normal);
			meshhelper.AddVertex(v + new Vector3(d.x,d.z,d.y),normal);
			
			meshhelper.AddUVCoord( uv );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, 0.0f ) );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, duv.y ) );
			meshhelper.AddUVCoord( uv + new Vector2( 0, duv.y ) );
			
			meshhelper.AddLastVerticesAsQuad();


			
			normal = new Vector3(0,1,0);
			meshhelper.AddVertex(v + new Vector3(d.x,  d.z,  d.y),normal);
			meshhelper.AddVertex(v + new Vector3(d.x,  0,  d.y),  normal);
			meshhelper.AddVertex(v + new Vector3(0,    0,  d.y),  normal);
			meshhelper.AddVertex(v + new Vector3(0,    d.z,  d.y),normal);
			
			meshhelper.AddUVCoord( uv );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, 0.0f ) );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, duv.y ) );
			meshhelper.AddUVCoord( uv + new Vector2( 0, duv.y ) );
			
			meshhelper.AddLastVerticesAsQuad();


			
			normal = new Vector3(-1,0,0);
			meshhelper.AddVertex(v + new Vector3(0,d.z,d.y),normal);
			meshhelper.AddVertex(v + new Vector3(0,0,  d.y),    normal);
			meshhelper.AddVertex(v + new Vector3(0,0,  0),normal);
			meshhelper.AddVertex(v + new Vector3(0,d.z,0),  normal);
			
			meshhelper.AddUVCoord( uv );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, 0.0f ) );
			meshhelper.AddUVCoord( uv + new Vector2( duv.x, duv.y ) );
			meshhelper.AddUVCoord( uv + new Vector2( 0, duv.y ) );
			
			meshhelper.AddLastVerticesAsQuad();
		}

		#endregion

		#region Tools/Factory
		
		/// <summary>
		/// Clones the reference quad, so it only works after MakeLevelMapTiles has created it.
		/// Model x and y map to world x and z, with height as world y.
		/// </summary>
		public GameObject CreateQuad( string name, char c, float x, float y, float height )
		{
			GameObject goqad = (GameObject) GameObject.Instantiate(_goRefQuad, new Vector3(x, height, y), Quaternion.identity );
			goqad.transform.renderer.material.mainTextureOffset = GetTextureTileUV(c);
			goqad.name = name;
			goqad.SetActive( true );
			return goqad;
		}
		

		private Vector2 GetTextureTileUV( char c )
		{
			// Treats the texture as an 8 by 8 grid of tiles, counted left to right from the top
			// row. For c = 10: column 10%8 = 2 gives u = 0.25, and row 10/8 = 1 gives v = 1 -
			// 0.125*2 = 0.75.
			return new Vector2( 0.125f * (c%8), 1-0.125f * ( 1 + c/8 ) );
		}
		
		public DungeonCharacterView CreateCharacterView( Character character )
		{
			// The first character of the asset id minus '@' gives the tile index, e.g. 'C' gives
			// 3, which selects column 3 of the top row.
			char ch = (char)(character.AssetID[0]-'@');
			GameObject go = CreateQuad( character.Name, ch, 0, 0, 0 );
			go.transform.parent = _goRootCharacter.transform;
			DungeonCharacterView view = go.AddComponent<DungeonCharacterView>();
			return view;
		}
		
	
		/// <summary>
		/// Builds an item icon from the billboard template, placed at y 0.4 and at half scale under
		/// the character root.
		/// </summary>
		public GameObject CreateItem( Item item )
		{
			GameObject traveller = MasterDungeonCharacterAdapter.TemplateCharacterStatusBar;
		
			GameObject go = (GameObject) GameObject.Instantiate(traveller, new Vector3(0,.4f,0), Quaternion.identity );
			go.transform.parent = _goRootCharacter.transform;
			go.transform.localScale = new Vector3(.5f,.5f,.5f);
			// setup icon
			UIAtlas atlas = Game.Instance._itemIconAtlas;
			UISpriteData sd = atlas.GetSprite( item.IconId );
			Texture tex = atlas.spriteMaterial.mainTexture;
			// The sprite rectangle is in atlas pixels; NGUIMath converts it to 0..1 texture
			// coordinates, which then become the material's offset and scale.
			Rect matrect = new Rect( sd.x, sd.y, sd.width, sd.height);
			matrect = NGUIMath.ConvertToTexCoords( matrect, tex.width, tex.height );
			// Takes a copy of the reference quad's material and then changes its texture and
			// offsets, so each icon keeps its own and the reference quad stays as it was.
			go.renderer.material = new Material(_goRefQuad.renderer.material);
			go.renderer.material.mainTexture = atlas.spriteMaterial.mainTexture;
			go.renderer.material.mainTextureOffset = new Vector2(matrect.xMin, matrect.yMin);
			go.renderer.material.mainTextureScale = new Vector2(matrect.xMax-matrect.xMin, matrect.yMax-matrect.yMin);

			go.SetActive( true );
			return go;
		}
		
		#endregion
		
		/// <summary>
		/// Collects the wall and corner renderers recorded on the neighbouring cells in each
		/// direction of int2.Directions.
		/// </summary>
		public List<MeshRenderer> GetWallsAround( int2 position )
		{
			List<MeshRenderer> walls = new List<MeshRenderer>();
			// Only looks at cells recorded in _wallMeshRenderers by AddRoomItem; a position with
			// no wall around it returns an empty list.
			foreach (int2 dir in int2.Directions)
			{
				int2 pt = position + dir;
				if ( _wallMeshRenderers.ContainsKey(pt) )
				{
					walls.AddRange( _wallMeshRenderers[pt] );
				}
			}
			return walls;
		}

		/// <summary>
		/// Hidden template cloned by CreateQuad and the source of CreateItem's material; it is
		/// rebuilt whenever ClearScene has destroyed it.
		/// </summary>
		public GameObject _goRefQuad;
		/// <summary>
		/// Scene roots; MakeLevelMapTiles creates both and ClearScene destroys both.
		/// </summary>
		private GameObject _goRootMap, _goRootCharacter;
		/// <summary>
		/// Set by MakeLevelMapTiles; its texture is what the visibility quads display.
		/// </summary>
		public Color32Map _visibilityColorMap;
		/// <summary>
		/// Door views keyed by door position, filled only for door pieces that carry a
		/// DungeonDoorView.
		/// </summary>
		public Dictionary<int2, DungeonDoorView> _dungeonDoors;
	}
}
