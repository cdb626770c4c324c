/*
 * Builds a dungeon floor on a shared tile map by growing rooms and corridors outward from a
 * previous-floor room at column 1, centred vertically, and finishing with a next-floor room. Each
 * placed piece adds its unused anchors to _apcandidates as open exits. The main loop picks exits
 * at random and tries to attach a new piece there with ConnectRoomAtAnchor, which checks free
 * space with IsAreaEmpty and stamps tiles with BuildRoom. Exits that keep failing, or are left
 * once the next floor is placed, are walled up, and exits that meet face to face may become extra
 * doors. CleanupDoorPassages then writes the collected door records to the map and patches
 * corridor door walls, and an optional erosion pass runs last.
 */
using System.Collections.Generic;

namespace Model.Dungeon
{
	/// <summary>
	/// Builder whose lists are filled by MakeDungeon and read back through GetDoors, GetRooms and
	/// GetCorridors; the map, random source and lists are reset on every MakeDungeon call.
	/// </summary>
	public class DungeonBuilderLayout : AbstractDungeonBuilder
	{
		protected Tools.LevelGenerator.Map _map;
		protected MathExtension.RandomExt _random;
		/// <summary>
		/// Non-corridor pieces in placement order; after MakeDungeon places its first piece, index
		/// 0 is the previous-floor room.
		/// </summary>
		protected List<DungeonRoom> _rooms = new List<DungeonRoom>();
		protected List<DungeonRoom> _corridors = new List<DungeonRoom>();
		protected List<DungeonDoor> _doors = new List<DungeonDoor>();
		/// <summary>
		/// Connections whose part name is empty; their tiles are written to the map, but
		/// CleanupDoorPassages does not patch walls around them.
		/// </summary>
		protected List<DungeonDoor> _passs = new List<DungeonDoor>();
		/// <summary>
		/// Open exits in map coordinates, each owned by a placed piece. Each stores its direction
		/// flipped, so it equals the direction a new piece's anchor must have to attach there.
		/// </summary>
		protected List<Tools.LevelGenerator.AnchorPoint> _apcandidates = new List<Tools.LevelGenerator.AnchorPoint>();
		/// <summary>
		/// Exits that have received a piece.
		/// </summary>
		protected List<Tools.LevelGenerator.AnchorPoint> _anchorpoints = new List<Tools.LevelGenerator.AnchorPoint>();
		/// <summary>
		/// Floor number passed to the room and corridor definition lookups.
		/// </summary>
		protected int _floorIndex = 1;

		public DungeonBuilderLayout(Tools.LevelGenerator.Map map, MathExtension.RandomExt random)
		{
			_map = map;
			_random = random;
		}

		public override List<DungeonDoor> GetDoors { get { return _doors; } }

		public override List<DungeonRoom> GetRooms { get { return _rooms; } }

		public override List<DungeonRoom> GetCorridors { get { return _corridors; } }

		public override void MakeDungeon(int floorIndex, int numberOfRooms, bool erode, bool bossDungeon)
		{
			_floorIndex = floorIndex;
			// All per-call state is reset first, because a failed layout retries by calling this
			// method again on the same instance.
			_map.Clear(Tools.LevelGenerator.Map.Tile.Unused);
			_map.SetBorder(Tools.LevelGenerator.Map.Tile.StoneWall);
			_rooms.Clear();
			_corridors.Clear();
			_apcandidates.Clear();
			_anchorpoints.Clear();

			if (numberOfRooms < 10) {
				numberOfRooms = 10;
			}
			// _numRooms counts rooms and corridors alike, since roomNum below grows on every
			// successful placement; a request of 4 becomes 10, then 12.
			_numRooms = (numberOfRooms + 2);


// ----------------------------------- Prev Floor
			DungeonRoomDefinition prev = DungeonRoomDefinition.GetSpecialRoom("Previous Floor");
			DungeonRoomBuilder builder = new DungeonRoomBuilder(prev);
			// Column 1 keeps the room off the stone border, and y centres it: a map height of 40
			// and a layout height of 9 give row 15.
			MathExtension.int2 firstRoomStart = new MathExtension.int2(1, (_map._height - builder.Size.y) / 2);
			builder.ExpandLayout(_random, 0);
			// The anchor copies the layout's first anchor, shifted by the start offset, so the
			// layout has at least one anchor with a matching direction.
			Tools.LevelGenerator.AnchorPoint ap = new Tools.LevelGenerator.AnchorPoint(builder.GetAnchorList[0], firstRoomStart);
			// On failure the whole layout is retried recursively with erosion and the boss flag
			// off, continuing from the current state of _random.
			if (!ConnectRoomAtAnchor(ap, builder, 0)) {
				UnityEngine.Debug.LogWarning("Couldn't built dungeon layout (no prev floor). This remarkable seed doesn't do well.");
				MakeDungeon(floorIndex, numberOfRooms, false, false);
				return;
			}
			// The anchor used to place the room is flipped and tied to that room, so it becomes
			// the first open exit for the loop.
			ap._direction = MathExtension.int2.GetNESWOppositeDirection(ap._direction);
			ap._room = _rooms[0];
			_apcandidates.Add(ap);

// ----------------------------------- Mid section
			_doors.Clear();
			// Doors and passages start empty here, so any recorded while placing the first room
			// are not kept.
			_passs.Clear();
			int roomNum = 0;
			int badLoopCount = 0;
			bool nextFloorAdded = false;
			// readyForGreatness turns on once the next-floor room is being tried; nextFloorAdded
			// turns on once that room is placed, and it ends the loop.
			bool readyForGreatness = false;
			
			while (_apcandidates.Count > 0) {
				// Any open exit may be picked, not only the newest, so growth branches in all
				// directions.
				Tools.LevelGenerator.AnchorPoint anchorpoint = _apcandidates[_random.Next(_apcandidates.Count)];

				int rc = _random.Next(100);
				// A draw below the exit's _chanceRoom asks for a room, otherwise a corridor; exits
				// created by ConnectRoomAtAnchor use 50.
				bool buildRoom = (rc < anchorpoint._chanceRoom);

				DungeonRoomBuilder nextRoom;
				// Once enough pieces exist, corridors keep growing until a west-facing exit is
				// picked. From then on every attempt uses the next-floor room.
				if (roomNum >= _numRooms) {
					if (!readyForGreatness && anchorpoint._direction != MathExtension.int2.DirectionName.W) {
						nextRoom = GetRoomBuilder(false);
					} else {
						DungeonRoomDefinition next = DungeonRoomDefinition.GetSpecialRoom("Next Floor");
						nextRoom = new DungeonRoomBuilder(next);
						readyForGreatness = true;
					}
				} else {
					nextRoom = GetRoomBuilder(buildRoom);
				}
				// Failures are counted consecutively across all exits, not per exit.
				if (ConnectRoomAtAnchor(anchorpoint, nextRoom, 100)) {
					_apcandidates.Remove(anchorpoint);
					_anchorpoints.Add(anchorpoint);
					roomNum++;
					badLoopCount = 0;
					nextFloorAdded = readyForGreatness;
				} else {
					// While placing the next floor one failure is enough: 100 plus the increment
					// exceeds the limit, so the chosen exit is closed at once and another is
					// tried.
					if (readyForGreatness) { badLoopCount = 100; }
					badLoopCount++;
				}
				// After 101 failures in a row, the exit picked on this pass is walled up, even if
				// other exits caused most of the failures.
				if (badLoopCount > 100) {
					CloseEmptyExitAtAnchorPoint(anchorpoint);
					_apcandidates.Remove(anchorpoint);
					badLoopCount = 0;
				}
				// Placing the next floor ends generation: facing exits may pair into doors, the
				// rest are walled up, and clearing the list ends the loop.
				if (nextFloorAdded) {
					CheckForMatchingAnchorPoints();
					foreach (Tools.LevelGenerator.AnchorPoint ap2 in _apcandidates) {
						CloseEmptyExitAtAnchorPoint(ap2);
					}
					_apcandidates.Clear();
				}
			}


// ----------------------------------- Next Floor - final piece

			if (!nextFloorAdded) {
				DungeonRoomDefinition nextF = DungeonRoomDefinition.GetSpecialRoom("Next Floor");
				DungeonRoomBuilder nextbuilder = new DungeonRoomBuilder(nextF);
				nextbuilder.ExpandLayout(_random, 0);
				MathExtension.int2 layoutMiddle = new MathExtension.int2(0, nextbuilder.Size.y / 2);
				for (int i = _rooms.Count - 1; i >= 0; --i) {
					DungeonRoom room = _rooms[i];
					MathExtension.int2 roomExit = new MathExtension.int2(room._size.x, room._size.y / 2);
					MathExtension.int2 start = room._position + roomExit - layoutMiddle;
					nextbuilder.Start = start;
					if (IsAreaEmpty(nextbuilder.Start, nextbuilder.Size)) {
						// The room's layout cell at the exit is opened before building; no door
						// record is made for this join.
						room._layout.GetLayout("layout").SetCellValue(roomExit, ' ');
						DungeonRoom nextR = BuildRoom(nextbuilder);
						nextR._layout._name = "R#" + _rooms.Count + nextR._definition._name + " (fallback)";
						_rooms.Add(nextR);
						nextFloorAdded = true;
						break;
					}
				}
			}
			// If there is still no next floor, the whole layout is retried as above.
			if (!nextFloorAdded) {
				UnityEngine.Debug.LogWarning("Couldn't built dungeon layout (no next floor). This remarkable seed doesn't do well.");
				MakeDungeon(floorIndex, numberOfRooms, false, false);
				return;
			}
			// Door and passage tiles go onto the map only now, after every piece has been stamped.
			CleanupDoorPassages();
			if (erode) {
				ErodeDungeon();
			}
		}

		/// <summary>
		/// Pairs open exits that share a cell and face opposite ways, turning each accepted pair
		/// into a small door between their two pieces. A qualifying pair is accepted only on a draw
		/// below 5 of 10, so some pairs stay open and are walled up afterwards.
		/// </summary>
		private void CheckForMatchingAnchorPoints()
		{
			bool cont = true;
			int start = 0;
			while (cont) {
				cont = false;
				int sp = -1;
				int fp = -1;
				// Both loops run while sp == fp, that is until a pair is accepted; sp and fp start
				// at -1.
				for (int spi = start; spi < _apcandidates.Count && sp == fp; ++spi) {
					Tools.LevelGenerator.AnchorPoint nextSP = _apcandidates[spi];
					for (int fpi = spi + 1; fpi < _apcandidates.Count && sp == fp; ++fpi) {
						Tools.LevelGenerator.AnchorPoint nextFP = _apcandidates[fpi];
						bool posEqual = (nextSP._position == nextFP._position);
						bool posOpposite = (nextSP._direction == MathExtension.int2.GetNESWOppositeDirection(nextFP._direction));
						bool wantTheMatch = (_random.Next(10) < 5);
						if (posEqual && posOpposite && wantTheMatch) {
							// Rotation is 1 for horizontal exits and 0 otherwise; DungeonDoor
							// turns it into a direction through rotation & 3.
							DungeonDoor nextdoor = new DungeonDoor(nextSP._position, Tools.LevelGenerator.Map.Tile.Door, MathExtension.int2.IsDirectionHorizontal(nextSP._direction) ? 1 : 0);
							nextdoor._big = false;
							nextdoor._partName = AbstractDungeonBuilder.LayoutToDoorName['d'];
							nextdoor._roomA = nextSP._room;
							nextdoor._roomB = nextFP._room;
							_doors.Add(nextdoor);
							sp = spi;
							fp = fpi;
						}
					}
				}
				// fp > sp holds exactly when a pair was accepted. Removing fp first keeps index sp
				// valid, and the scan restarts at sp because earlier entries were already tried
				// against every later one.
				if (fp > sp) {
					cont = true;
					_apcandidates.RemoveAt(fp);
					_apcandidates.RemoveAt(sp);
					start = sp;
				}
			}
		}

		/// <summary>
		/// Walls up an unused exit: the owning piece's layout gets a wall character at the exit
		/// cell, and the map cell becomes DirtWall.
		/// </summary>
		private void CloseEmptyExitAtAnchorPoint(Tools.LevelGenerator.AnchorPoint anchorpoint)
		{
			if (anchorpoint._room.IsCorridor) {
				CloseEmptyExitInCorridor(anchorpoint);
			} else {
				CloseEmptyExitInRoom(anchorpoint);
			}
			_map.SetCell(anchorpoint._position.x, anchorpoint._position.y, Tools.LevelGenerator.Map.Tile.DirtWall);
		}

		private void CloseEmptyExitInRoom(Tools.LevelGenerator.AnchorPoint anchorpoint)
		{
			// Converts to room-local coordinates, since the layout grids are indexed from the
			// room's position.
			MathExtension.int2 pos = anchorpoint._position - anchorpoint._room._position;
			DungeonRoom room = anchorpoint._room;
			// Writes '=' when Next(6) draws 0 to 3, otherwise '-'.
			room._layout.GetLayout("layout").SetCellValue(pos, _random.Next(6) <= 3 ? '=' : '-');
			room._layout.GetLayout("maptile").SetCellValue(pos, '+');
		}

		/// <summary>
		/// Like CloseEmptyExitInRoom, but it also rewrites the two cells flanking the exit across
		/// its direction. They get '+' when the exit and the corridor run the same way, and '='
		/// when they cross.
		/// </summary>
		private void CloseEmptyExitInCorridor(Tools.LevelGenerator.AnchorPoint anchorpoint)
		{
			MathExtension.int2 pos = anchorpoint._position - anchorpoint._room._position;
			DungeonRoom room = anchorpoint._room;
			DungeonRoomLayout.LayoutMap layout = room._layout.GetLayout("layout");
			layout.SetCellValue(pos, _random.Next(6) <= 3 ? '=' : '-');
			bool isAssHorizon = MathExtension.int2.IsDirectionHorizontal(anchorpoint._direction);
			bool isRoomHorizon = MathExtension.int2.IsDirectionHorizontal(room._direction);
			char wall = isAssHorizon == isRoomHorizon ? '+' : '=';
			if (isAssHorizon) {
				layout.SetCellValue(pos.x, pos.y - 1, wall);
				layout.SetCellValue(pos.x, pos.y + 1, wall);
			} else {
				layout.SetCellValue(pos.x - 1, pos.y, wall);
				layout.SetCellValue(pos.x + 1, pos.y, wall);
			}
		}

		/// <summary>
		/// Writes every passage tile, then every door tile, so a door wins where both share a cell.
		/// Then, for each door joining a corridor to another piece, it rewrites the layout cells on
		/// both sides of the door in both pieces.
		/// </summary>
		private void CleanupDoorPassages()
		{
			foreach (DungeonDoor nextpass in _passs) {
				_map.SetCell(nextpass._position, nextpass._tile);
			}
			foreach (DungeonDoor nextdoor in _doors) {
				_map.SetCell(nextdoor._position, nextdoor._tile);
			}
			foreach (DungeonDoor nextdoor in _doors) {
				// roomA == roomB marks the doors BuildRoom records inside a single piece.
				if (nextdoor._roomA == nextdoor._roomB) {
					/// unsupported.
					continue;
				}
				// Skips room-to-room doors, so what remains joins a corridor to a room or to
				// another corridor.
				if (!nextdoor._roomA.IsCorridor && nextdoor._roomA.IsCorridor == nextdoor._roomB.IsCorridor) {
					continue;
				}
				DungeonRoom dRm, dCr;
				MathExtension.int2.DirectionName eRmDir;
				bool corrToCorr = nextdoor._roomA.IsCorridor && nextdoor._roomB.IsCorridor;
				// For a corridor pair, dRm is the corridor whose axis agrees with the door's
				// horizontality and dCr is the other one; eRmDir is directionA, flipped when dRm
				// is roomB.
				if (corrToCorr) {
					/// the horizontality of the door and the roomA must be the same. doors are oriented differently.
					bool roomAisH = (MathExtension.int2.IsDirectionHorizontal(nextdoor._roomA._direction) == nextdoor._horizontalPassage);
					dRm = roomAisH ? nextdoor._roomA : nextdoor._roomB;
					dCr = roomAisH ? nextdoor._roomB : nextdoor._roomA;
					eRmDir = roomAisH ? nextdoor._directionA : MathExtension.int2.GetNESWOppositeDirection(nextdoor._directionA);
				} else {
					// For a mixed pair, dRm is the corridor and dCr the room, whatever their names
					// suggest; eRmDir is directionA, flipped when the corridor is roomB.
					DungeonRoom roomAorB = nextdoor._roomA.IsCorridor ? nextdoor._roomB : nextdoor._roomA;
					dRm = nextdoor._roomA.IsCorridor ? nextdoor._roomA : nextdoor._roomB;
					dCr = roomAorB;
					eRmDir = nextdoor._roomA.IsCorridor ? nextdoor._directionA : MathExtension.int2.GetNESWOppositeDirection(nextdoor._directionA);
				}
				DungeonRoomLayout.LayoutMap roomLayout = dRm._layout.GetLayout("layout");
				DungeonRoomLayout.LayoutMap corrLayout = dCr._layout.GetLayout("layout");
				// Door position in each piece's local layout coordinates.
				MathExtension.int2 cpos = nextdoor._position - dCr._position;
				MathExtension.int2 rpos = nextdoor._position - dRm._position;
				char passLayout = ' ';
				char mapLayout = ' ';
				// doorOnSideWalls is true when dRm runs horizontally. dRm's flanks get a wall only
				// when this matches the door's horizontality; otherwise mapLayout stays ' '.
				bool doorOnSideWalls = MathExtension.int2.IsDirectionHorizontal(dRm._direction);
				if (corrToCorr) {
					// Parallel corridors get a random '=' or '-' flank, while crossing corridors
					// and corridor-room joins get '#'.
					if (dRm._direction == dCr._direction) {
						if (doorOnSideWalls == nextdoor._horizontalPassage) {
							mapLayout = _random.Next(6) <= 3 ? '=' : '-';
						}
					} else {
						if (doorOnSideWalls == nextdoor._horizontalPassage) {
							mapLayout = '#';
						}
					}
				} else {
					if (doorOnSideWalls == nextdoor._horizontalPassage) {
						mapLayout = '#';
					}
				}
				// Flanks run along y for horizontal doors and along x otherwise; dCr's flanks are
				// always cleared to ' '.
				if (nextdoor._horizontalPassage) {
					corrLayout.SetCellValue(cpos.x, cpos.y + 1, passLayout);
					corrLayout.SetCellValue(cpos.x, cpos.y - 1, passLayout);
					roomLayout.SetCellValue(rpos.x, rpos.y + 1, mapLayout);
					roomLayout.SetCellValue(rpos.x, rpos.y - 1, mapLayout);
				} else {
					corrLayout.SetCellValue(cpos.x - 1, cpos.y, passLayout);
					corrLayout.SetCellValue(cpos.x + 1, cpos.y, passLayout);
					roomLayout.SetCellValue(rpos.x - 1, rpos.y, mapLayout);
					roomLayout.SetCellValue(rpos.x + 1, rpos.y, mapLayout);
				}
				// '#' flanks also get a fixed pair of rotation digits chosen by the door direction
				// eRmDir.
				if (mapLayout == '#') {
					DungeonRoomLayout.LayoutMap roomLayoutRot = dRm._layout.GetLayout("rotation");
					switch (eRmDir) {
						case MathExtension.int2.DirectionName.E:
							roomLayoutRot.SetCellValue(rpos.x, rpos.y + 1, '1');
							roomLayoutRot.SetCellValue(rpos.x, rpos.y - 1, '0');
							break;
						case MathExtension.int2.DirectionName.W:
							roomLayoutRot.SetCellValue(rpos.x, rpos.y + 1, '2');
							roomLayoutRot.SetCellValue(rpos.x, rpos.y - 1, '3');
							break;
						case MathExtension.int2.DirectionName.S:
							roomLayoutRot.SetCellValue(rpos.x - 1, rpos.y, '1');
							roomLayoutRot.SetCellValue(rpos.x + 1, rpos.y, '2');
							break;
						case MathExtension.int2.DirectionName.N:
							roomLayoutRot.SetCellValue(rpos.x - 1, rpos.y, '0');
							roomLayoutRot.SetCellValue(rpos.x + 1, rpos.y, '3');
							break;
					}
				}
			}
		}

		/// <summary>
		/// Tries to attach roomBuilder's piece to an open exit. Only layout anchors whose direction
		/// equals the exit's stored direction qualify; one is picked at random and the layout is
		/// shifted so that anchor lands on the exit cell. Returns false if no anchor qualifies or
		/// the placement overlaps. Only one placement is tried per call, and ExpandLayout has
		/// already run on the builder either way.
		/// </summary>
		private bool ConnectRoomAtAnchor(Tools.LevelGenerator.AnchorPoint anchor, DungeonRoomBuilder roomBuilder, int expandChance)
		{
			roomBuilder.ExpandLayout(_random, expandChance);
			List<Tools.LevelGenerator.AnchorPoint> matchingAnchors = new List<Tools.LevelGenerator.AnchorPoint>();
			foreach (Tools.LevelGenerator.AnchorPoint item in roomBuilder.GetAnchorList) {
				if (item._direction == anchor._direction) {
					matchingAnchors.Add(item);
				}
			}
			if (matchingAnchors.Count > 0) {
				int anchorNum = _random.Next(matchingAnchors.Count);
				Tools.LevelGenerator.AnchorPoint useAnchor = matchingAnchors[anchorNum];
				// For example, an exit at (30,12) and a layout anchor at (0,3) give Start (30,9).
				roomBuilder.Start = anchor._position - useAnchor._position;
				if (IsAreaEmpty(roomBuilder.Start, roomBuilder.Size)) {
					DungeonRoom theRoom = BuildRoom(roomBuilder);
					// Every other anchor of the new piece becomes an open exit in map coordinates,
					// owned by that piece, with a room chance of 50 and its direction flipped.
					foreach (Tools.LevelGenerator.AnchorPoint newAnchor in roomBuilder.GetAnchorList) {
						if (newAnchor == useAnchor) continue;
						Tools.LevelGenerator.AnchorPoint next = new Tools.LevelGenerator.AnchorPoint(newAnchor, roomBuilder.Start);
						next._room = theRoom;
						next._chanceRoom = 50;
						next._direction = MathExtension.int2.GetNESWOppositeDirection(next._direction);
						_apcandidates.Add(next);
					}
					Dictionary<char, string> l2n = AbstractDungeonBuilder.LayoutToDoorName;
					MathExtension.int2 upos = useAnchor._position;
					// Layout grids are indexed [row][column]. A character listed in
					// LayoutToDoorName names the door part directly; any other character is read
					// as a digit indexing the definition's _parts.
					char layout1 = roomBuilder.GetLayout[upos.y][upos.x];
					string doorPart = l2n.ContainsKey(layout1) ? l2n[layout1] : roomBuilder.GetRoomDefinition._parts[layout1 - '0'];
					char unsafe_passabled = roomBuilder.GetMaptile[upos.y][upos.x];
					int doorRotation = roomBuilder.GetRotation[upos.y][upos.x] - '0';
					DungeonDoor newdoor = new DungeonDoor(anchor._position, Tools.LevelGenerator.Map.Tile.Door, doorRotation);
					// Bit 0x20 separates ASCII lower case from upper case, so an upper-case
					// maptile letter such as 'D' or 'X' marks a big door.
					newdoor._big = ((unsafe_passabled & '\x20') != '\x20');
					newdoor._partName = doorPart;
					newdoor._roomA = anchor._room;
					newdoor._roomB = theRoom;
					// An empty part name makes a plain passage, kept apart from doors.
					if (doorPart == string.Empty) {
						_passs.Add(newdoor);
					} else {
						_doors.Add(newdoor);
					}
					if (theRoom.IsCorridor) {
						_corridors.Add(theRoom);
					} else {
						_rooms.Add(theRoom);
					}
					// Names use the count after adding, so the first corridor is C#1.
					theRoom._layout._name = (theRoom.IsCorridor ? "C#" + _corridors.Count : "R#" + _rooms.Count) + theRoom._definition._name;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the room record and stamps its maptile grid onto the map at roomBuilder.Start.
		/// Door letters become Unused cells. Inside the outer ring they also produce a door record
		/// with roomA and roomB both set to this room, which CleanupDoorPassages skips.
		/// </summary>
		protected DungeonRoom BuildRoom(DungeonRoomBuilder roomBuilder)
		{
			MathExtension.int2 tpos = new MathExtension.int2() { x = 0, y = 0 };
			DungeonRoom nextroom = new DungeonRoom(roomBuilder.Start, roomBuilder.Size);
			nextroom._definition = roomBuilder.GetRoomDefinition;
			nextroom._layout = new DungeonRoomLayout(nextroom._definition._layoutexpander);
			nextroom._layout._name = nextroom._definition._name;
			DungeonRoomLayout.LayoutMap olayout = nextroom._layout.GetLayout("layout");
			DungeonRoomLayout.LayoutMap maptile = nextroom._layout.GetLayout("maptile");
			DungeonRoomLayout.LayoutMap rotation = nextroom._layout.GetLayout("rotation");
			Dictionary<char, string> l2rn = AbstractDungeonBuilder.LayoutToDoorName;
			for (tpos.y = 0; tpos.y < maptile._height; ++tpos.y) {
				bool ypos = (tpos.y != 0) && (tpos.y != maptile._height - 1);
				for (tpos.x = 0; tpos.x < maptile._width; ++tpos.x) {
					// pos is true only for cells off the room's outer ring.
					bool pos = ypos && (tpos.x != 0) && (tpos.x != maptile._width - 1);
					MathExtension.int2 wpos = nextroom._position + tpos;
					char unsafe_passabled = maptile.GetCellValue(tpos);
					int doorRotation = rotation.GetCellValue(tpos) - '0';
					Tools.LevelGenerator.Map.Tile useFloor = Tools.LevelGenerator.Map.Tile.DirtFloor;
					switch (unsafe_passabled) {
						case '.':
						case '+': useFloor = Tools.LevelGenerator.Map.Tile.DirtWall; break;
						case '*': useFloor = Tools.LevelGenerator.Map.Tile.StoneWall; break;
						case '>': useFloor = Tools.LevelGenerator.Map.Tile.NextFloor; break;
						case '<': useFloor = Tools.LevelGenerator.Map.Tile.PrevFloor; break;
						case 'x':
						case 'X':
						case 'd':
						case 'D':
							if (pos) {
								char cellLayout = olayout.GetCellValue(tpos);
								string dpart = l2rn.ContainsKey(cellLayout) ? l2rn[cellLayout] : roomBuilder.GetRoomDefinition._parts[cellLayout - '0'];
								DungeonDoor doorRoom = new DungeonDoor(wpos, Tools.LevelGenerator.Map.Tile.Door, doorRotation);
								doorRoom._big = ((unsafe_passabled & '\x20') != '\x20');
								doorRoom._partName = dpart;
								doorRoom._roomA = nextroom;
								doorRoom._roomB = nextroom;
								_doors.Add(doorRoom);
							}
							useFloor = Tools.LevelGenerator.Map.Tile.Unused;
							break;
					}
					_map.SetCell(wpos.x, wpos.y, useFloor);
				}
			}
			// The first and last column, then the first and last row, turn DirtWall into
			// StoneWall, so at this point the ring holds no erodible dirt wall.
			for (tpos.x = 0; tpos.x < maptile._width; tpos.x += (maptile._width - 1)) {
				for (tpos.y = 0; tpos.y < maptile._height; ++tpos.y) {
					MathExtension.int2 wpos = nextroom._position + tpos;
					if (_map.GetCell(wpos) == Tools.LevelGenerator.Map.Tile.DirtWall) {
						_map.SetCell(wpos, Tools.LevelGenerator.Map.Tile.StoneWall);
					}
				}
			}
			for (tpos.y = 0; tpos.y < maptile._height; tpos.y += (maptile._height - 1)) {
				for (tpos.x = 0; tpos.x < maptile._width; ++tpos.x) {
					MathExtension.int2 wpos = nextroom._position + tpos;
					if (_map.GetCell(wpos) == Tools.LevelGenerator.Map.Tile.DirtWall) {
						_map.SetCell(wpos, Tools.LevelGenerator.Map.Tile.StoneWall);
					}
				}
			}
			// Corridors face E when wider than tall, otherwise N; CleanupDoorPassages reads this
			// direction to tell their orientation.
			if (nextroom.IsCorridor) {
				nextroom._direction = nextroom._size.x > nextroom._size.y ? MathExtension.int2.DirectionName.E : MathExtension.int2.DirectionName.N;
			}
			return nextroom;
		}

		/// <summary>
		/// Picks a room or corridor definition for the current floor using a Next(100) draw, and
		/// logs its name to the on-screen queue.
		/// </summary>
		protected DungeonRoomBuilder GetRoomBuilder(bool buildRoom)
		{
			DungeonRoomDefinition nextRoomDef = null;
			int chance = _random.Next(100);
			if (buildRoom) {
				nextRoomDef = DungeonRoomDefinition.GetCommonRoomInFloor(_floorIndex, chance);
			} else {
				nextRoomDef = DungeonRoomDefinition.GetCommonCorridorInFloor(_floorIndex, chance);
			}
			DungeonRoomBuilder nextRoom = new DungeonRoomBuilder(nextRoomDef);
			Common.QRDebug.ScreenMessageQueue.LogMessage("---------\n  " + nextRoomDef._name);
			return nextRoom;
		}

		protected DungeonRoomBuilder GetRoomBuilder(string specialRoomName)
		{
			DungeonRoomDefinition nextRoomDef = null;
			nextRoomDef = DungeonRoomDefinition.GetSpecialRoom(specialRoomName);
			DungeonRoomBuilder nextRoom = new DungeonRoomBuilder(nextRoomDef);
			Common.QRDebug.ScreenMessageQueue.LogMessage("---------\n  " + nextRoomDef._name);
			return nextRoom;
		}

		/// <summary>
		/// Tests whether a layout fits at start. The footprint spans start to start + size
		/// inclusive, and start must be at least 1 with start + size below the map width and
		/// height. Its core must be Unused, while its ring may be Unused or DirtWall. For example,
		/// start (5,5) with size (4,3) checks core x 6..8, y 6..7, ring columns 5 and 9, and ring
		/// rows 5 and 8.
		/// </summary>
		private bool IsAreaEmpty(MathExtension.int2 start, MathExtension.int2 size)
		{
			MathExtension.int2 pos = new MathExtension.int2();
			if (start.x <= 0 || start.x + size.x >= _map._width || start.y <= 0 || start.y + size.y >= _map._height) {
				return false;
			}
		/// check core
			for (pos.y = start.y + 1; pos.y < start.y + size.y; ++pos.y) {
				for (pos.x = start.x + 1; pos.x < start.x + size.x; ++pos.x) {
					Tools.LevelGenerator.Map.Tile tile = _map.GetCell(pos);
					if (tile != Tools.LevelGenerator.Map.Tile.Unused) {
						return false;
					}
				}
			}
		/// check first and last col
			for (pos.y = start.y; pos.y <= start.y + size.y; ++pos.y) {
				for (pos.x = start.x; pos.x <= start.x + size.x; pos.x += size.x) {
					Tools.LevelGenerator.Map.Tile tile = _map.GetCell(pos);
					if (tile != Tools.LevelGenerator.Map.Tile.Unused && tile != Tools.LevelGenerator.Map.Tile.DirtWall) {
						return false;
					}
				}
			}
		/// check first and last row
			for (pos.y = start.y; pos.y <= start.y + size.y; pos.y += size.y) {
				for (pos.x = start.x; pos.x <= start.x + size.x; ++pos.x) {
					Tools.LevelGenerator.Map.Tile tile = _map.GetCell(pos);
					if (tile != Tools.LevelGenerator.Map.Tile.Unused && tile != Tools.LevelGenerator.Map.Tile.DirtWall) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Roughens dirt walls in two passes. First, each interior DirtWall becomes ErodedWall when
		/// Next(0,100) draws at most 10, or at most 20 beside an eroded or DirtFloor cell. Cells
		/// marked earlier in the scan count as such neighbours, so erosion tends to spread. Then
		/// each marked cell becomes DirtFloor and turns its Unused neighbours into DirtWall.
		/// </summary>
		private void ErodeDungeon()
		{
			int erosionChance = 10;
			for (int y = 1; y < _map._height - 1; ++y) {
				for (int x = 1; x < _map._width - 1; ++x) {
					Tools.LevelGenerator.Map.Tile here = _map.GetCell(x, y);
					if (here == Tools.LevelGenerator.Map.Tile.DirtWall) {
						int dirToBoost = 0;
						for (int i = 0; i <= (int)MathExtension.int2.DirectionName.W; ++i) {
							MathExtension.int2 neighbor = new MathExtension.int2(x, y) + MathExtension.int2.Directions[i];
							here = _map.GetCell(neighbor.x, neighbor.y);
							if (here == Tools.LevelGenerator.Map.Tile.ErodedWall || here == Tools.LevelGenerator.Map.Tile.DirtFloor) {
								dirToBoost += 10;
								// The break caps the boost at 10, however many neighbours qualify.
								break;
							}
						}
						bool isClosed = (_random.Next(0, 100) <= erosionChance + dirToBoost);
						if (isClosed) {
							_map.SetCell(x, y, Tools.LevelGenerator.Map.Tile.ErodedWall);
						}
					}
				}
			}
			for (int y = 1; y < _map._height - 1; ++y) {
				for (int x = 1; x < _map._width - 1; ++x) {
					if (_map.GetCell(x, y) == Tools.LevelGenerator.Map.Tile.ErodedWall) {
						for (int i = 0; i <= (int)MathExtension.int2.DirectionName.MaxDirection; ++i) {
							MathExtension.int2 neighbor = new MathExtension.int2(x, y) + MathExtension.int2.Directions[i];
							if (_map.GetCell(neighbor.x, neighbor.y) == Tools.LevelGenerator.Map.Tile.Unused) {
								_map.SetCell(neighbor.x, neighbor.y, Tools.LevelGenerator.Map.Tile.DirtWall);
							}
						}
						_map.SetCell(x, y, Tools.LevelGenerator.Map.Tile.DirtFloor);
					}
				}
			}
			// The outer border ends as DirtWall, replacing the StoneWall set in MakeDungeon.
			_map.SetBorder(Tools.LevelGenerator.Map.Tile.DirtWall);
		}
	}
}
