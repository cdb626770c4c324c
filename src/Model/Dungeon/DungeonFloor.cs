using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Tools.LevelGenerator;
using Core;
using MathExtension;
using Model.Dungeon.AI;
using Model.RPG.Characters;
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Items;

namespace Model.Dungeon
{
	using Game = Core.Game;
	public class DungeonFloor
	{
		public int _numRooms = 10;
		public int _width = 15;
		public int _height = 11;
		public int _currentFloor = 1;

		// model
		public Map _map;
		public MapType _mapType = MapType.Cave;
		public bool _mapErode = false;
		DungeonCharacter _localPlayer;
		/// <summary>
		/// Both lists hold wrappers other than the local player: generated creatures go in
		/// _beastsOnMap, and only non-solid obstacles go in _obstaclesOnMap.
		/// </summary>
		DungeonCharacter.List _beastsOnMap = new DungeonCharacter.List();
		DungeonCharacter.List _obstaclesOnMap = new DungeonCharacter.List();
		
		/// <summary>
		/// Counts the solid characters in _beastsOnMap; it is raised and lowered in step with
		/// additions and removals.
		/// </summary>
		int _countVincibleBeasts;
		Dictionary<Character, DungeonCharacter> _characterMapping = new Dictionary<Character, DungeonCharacter> ();
		/// <summary>
		/// Holds solid characters only, so non-solid ones can share a cell with anything; a lookup
		/// miss means no solid character is there.
		/// </summary>
		Dictionary<int2, DungeonCharacter> _characterAtPosition = new Dictionary<int2, DungeonCharacter>();

		DungeonItem.List _itemsOnMap = new DungeonItem.List();
		/// <summary>
		/// Each key maps to a non-empty list; OnPickUpItem removes the key when its last item goes,
		/// so HasItemsAtPosition stays accurate.
		/// </summary>
		Dictionary<int2, DungeonItem.List> _itemsAtPosition = new Dictionary<int2, DungeonItem.List> ();
		Dictionary<Item, DungeonItem> _itemMapping = new Dictionary<Item, DungeonItem>();

		// floor features
		Dictionary<int2, DungeonDoor> _doorAtPosition = new Dictionary<int2, DungeonDoor>();

		List<DungeonRoom> _rooms = new List<DungeonRoom>();

		/// <summary>
		/// The last constructed floor becomes the instance and takes over SummonAbility's summon
		/// events from the floor before it.
		/// </summary>
		static DungeonFloor _instance = null;

		public delegate void CharacterEventDelegate (DungeonCharacter character);
		public event CharacterEventDelegate HandleDungeonCharacterCreated;
		public event CharacterEventDelegate HandleDungeonPlayerCreated;
		public event CharacterEventDelegate HandleDungeonCharacterRemoved;
		public event CharacterEventDelegate HandleDungeonCharacterMove;

		public delegate void ItemEventDelegate (DungeonItem item);
		public event ItemEventDelegate HandleDungeonItemCreated;

		public enum MapType {
			Cave,
			Dungeon,
		}

		/// <summary>
		/// Detaches the previous instance from SummonAbility before attaching this one, so a summon
		/// spawns creatures only on the newest floor.
		/// </summary>
		public DungeonFloor()
		{
			if (_instance != null) {
				SummonAbility.HandleSummonCharacter -= _instance.OnSummonCharacter;
			}
			_instance = this;

			SummonAbility.HandleSummonCharacter += OnSummonCharacter;
		}

		public static DungeonFloor GetInstance { 
			get { 
				return _instance;
			}
		}

		public DungeonCharacter GetLocalPlayer { 
			get { 
				return _localPlayer;
			}
		}

		public DungeonCharacter GetDungeonCharacter(Character character) {
			return _characterMapping [character];
		}

		public DungeonCharacter.List GetBeasts { 
			get { 
				return _beastsOnMap; 
			} 
		}

		public DungeonCharacter.List GetObstacles { 
			get { 
				return _obstaclesOnMap; 
			} 
		}

		public List<DungeonRoom> GetRooms { 
			get {
				return _rooms;
			} 
		}

		public DungeonDoor GetDoorAtPosition(int2 position) {
			return _doorAtPosition [position];
		}
		
		public bool HasDoorAtPosition(int2 position) {
			return _doorAtPosition.ContainsKey (position);
		}

		public bool HasItemsAtPosition(int2 position) {
			return _itemsAtPosition.ContainsKey (position);
		}

		public DungeonItem.List GetItemsAtPosition(int2 position) {
			return _itemsAtPosition [position];
		}

		public DungeonItem.List GetItems { 
			get { 
				return _itemsOnMap; 
			} 
		}

		public int GetNumBeasts { 
			get { 
				return _beastsOnMap.Count; 
			} 
		}

		public int GetNumVincibleBeasts { 
			get { 
				return _countVincibleBeasts;		
			} 
		}

		/// <summary>
		/// Both overloads draw from the map's random generator, so a seeded map gives repeatable
		/// placement.
		/// </summary>
		int RandomValue(int max) {
			return _map._rand.Next (max);
		}

		int RandomValue(int min, int max) {
			return _map._rand.Next (min, max);
		}

		/// <summary>
		/// Resets reference counts and AI aims, and detaches pickup handlers while the items are
		/// still listed, before emptying every lookup. Rooms and doors are kept; ClearFloor clears
		/// those.
		/// </summary>
		public void ClearCharactersAndItems() {

			if (_localPlayer != null) {
				_localPlayer._refCount = 0;
				_localPlayer = null;
			}

			foreach (DungeonCharacter character in GetBeasts) {
				character._refCount = 0;
				character.MovementAI.SetAim (null);
			}

			foreach (DungeonCharacter character in GetObstacles) {
				character._refCount = 0;
				character.MovementAI.SetAim (null);
			}

			foreach (DungeonItem item in GetItems) {
				item._item.HandlePickUpItem -= OnPickUpItem;
			}

			_beastsOnMap.Clear ();
			_obstaclesOnMap.Clear ();
			_characterMapping.Clear ();
			_characterAtPosition.Clear ();

			_itemsOnMap.Clear ();
			_itemsAtPosition.Clear ();
			_itemMapping.Clear ();

			_countVincibleBeasts = 0; 
		}

		public void ClearFloor() {
			_doorAtPosition.Clear ();
			_rooms.Clear ();
		}
		
		/// <summary>
		/// Returns null if the cell holds a solid character or is a wall. An existing local player
		/// object is reused; it is built, and the GUI hooks attached, only when none exists yet.
		/// </summary>
		DungeonCharacter CreateLocalPlayer(CharacterTemplate characterTemplate, int2 position) {
			
			if (_characterAtPosition.ContainsKey (position)) {
				return null;
			}

			if(!FreePosition(position)) {
				return null;
			}

			if (_localPlayer == null) {
				Player player = new Player (characterTemplate);
				player.Name = "You";
				
				_localPlayer = new DungeonCharacter (player, position);
				
				SetLocalPlayerDelegateHooks ();
			} 

			AddPlayer (_localPlayer);
			return _localPlayer;
		}

		internal DungeonCharacter TutorialCreateCharacter(CharacterTemplate characterTemplate, int2 position) {
			return CreateCharacter (characterTemplate, position);
		}

		/// <summary>
		/// Solid templates need a cell with no solid character and no items; non-solid ones only
		/// need a non-wall cell. Every created character is added as a beast, gets an AI and fires
		/// HandleDungeonCharacterCreated.
		/// </summary>
		DungeonCharacter CreateCharacter(CharacterTemplate characterTemplate, int2 position) {
			
			var isSolid = characterTemplate._attr._isSolid;			
			if (isSolid && _characterAtPosition.ContainsKey (position)) {
				return null;
			}
			
			if(!FreePosition(position)) {
				return null;
			}

			if (isSolid && HasItemsAtPosition(position)) {
				return null;
			}

			Character character = new Character(characterTemplate);
			DungeonCharacter dungeonCharacter = new DungeonCharacter (character, position);

			if (isSolid) {
				_characterAtPosition.Add (position, dungeonCharacter);
			}

			_beastsOnMap.Add (dungeonCharacter);
			if (dungeonCharacter._character.IsSolid) {
				_countVincibleBeasts++;
			}

			_characterMapping.Add (character, dungeonCharacter);

			DungeonAIFactory.CreateAIBehaviour(dungeonCharacter);

			HandleDungeonCharacterCreated.Invoke(dungeonCharacter);
			return dungeonCharacter;
		}

		/// <summary>
		/// The _alive flag makes repeated calls for the same character a no-op after the first.
		/// </summary>
		public void RemoveCharacter(Character character) {

			DungeonCharacter dungeonCharacter = _characterMapping [character];
			if (dungeonCharacter._alive) {
				dungeonCharacter._alive = false;
				UnrefAndRemoveDeadCharacters (dungeonCharacter);
			}
		}

		public void UnrefAndRemoveDeadCharacters(DungeonCharacter deadc) {
			
			// Beasts drop their references to the dead character only when something still counts
			// one.
			if (deadc._refCount > 0) {
				foreach (DungeonCharacter beast in GetBeasts) {
					beast.Unref (deadc);
				}
			}
			
			// The local player is never in the beast lists, so only other characters change those
			// lists and the solid count.
			if (deadc != _localPlayer) {
				_beastsOnMap.Remove (deadc);
				_obstaclesOnMap.Remove (deadc);
				if (deadc._character.IsSolid) {
					_countVincibleBeasts--;
				}
			}

			if (deadc._character.IsSolid) {
				_characterAtPosition.Remove (deadc._position);
			}
			
			_characterMapping.Remove (deadc._character);

			deadc.RemoveRefs ();
			deadc.InvokeRemoved ();
			HandleDungeonCharacterRemoved.Invoke (deadc);
		}

		/// <summary>
		/// Tries eight random neighbouring cells of the summoner first; a draw can repeat. If all
		/// of them fail, it sweeps every direction in order and stops at the first success. The
		/// summoned character can stay null without any report.
		/// </summary>
		void OnSummonCharacter(CharacterTemplate ctemplate, Character summoner) {
			
			DungeonCharacter character = null;
			int2 position = _characterMapping [summoner]._position;
			
			for(int i=0;i<8;++i) {
				int2 spawn = position + int2.Directions[RandomValue(8)];
				character = CreateCharacter (ctemplate, spawn);
				if(character != null) {
					break;
				}
			}
			
			if (character == null) {
				foreach (int2 dir in int2.Directions) {
					if(character != null) {
						break;
					}
					character = CreateCharacter (ctemplate, position+dir);
				}
			}
		}
		
		public bool FreePosition(int2 p) {
			return !Map.IsWallAt (_map, p.x, p.y);
		}

		public bool MoveCharacterAhead(DungeonCharacter character) {
			int direction = character._direction;
			return MoveCharacterIntoDirection(character, direction);
		}

		public bool MoveCharacterIntoDirection(DungeonCharacter character, int direction) {
			int2 position = character._position + int2.Directions [direction];
			character.TurnIntoDirection (direction, false);
			return SetCharacterToPosition (character, position);
		}

		public bool MoveCharacterIntoDirection(DungeonCharacter character, int2 direction) {
			// Uses the sign of the offset to choose a facing, e.g. (2,-3) gives (1,-1). If that
			// sign vector is not in int2.Directions, the facing stays unchanged, but the move
			// still applies the full offset.
			int index = Array.IndexOf(int2.Directions,direction.Sign());
			int2 position = character._position + direction;

			if (index >= 0) {
				character.TurnIntoDirection (index, false);
			}
			return SetCharacterToPosition (character, position);
		}

		public bool MoveCharacterToPositionWithoutTurn(DungeonCharacter character, int2 position) {
			return SetCharacterToPosition (character, position);
		}

		public bool MoveCharacterToPosition(DungeonCharacter character, int2 position) {
			int2 direction = position - character._position;
			return MoveCharacterIntoDirection (character, direction);
		}

		/// <summary>
		/// Skips the wall check but not the solid-occupant check in SetCharacterToPositionNoCheck.
		/// </summary>
		public bool MoveCharacterToPositionNoCheck(DungeonCharacter character, int2 position) {
			int2 direction = position - character._position;
			int index = Array.IndexOf(int2.Directions,direction.Sign());
			if (index >= 0) {
				character.TurnIntoDirection (index, false);
			}
			return SetCharacterToPositionNoCheck (character, position);
		}

		public bool HasCharacterAtPosition(int2 position) {
			return _characterAtPosition.ContainsKey (position);
		}

		bool SetCharacterToPosition(DungeonCharacter character, int2 position) {
			if(!FreePosition(position)) {
				return false;
			}
			return SetCharacterToPositionNoCheck (character, position);
		}

		bool SetCharacterToPositionNoCheck(DungeonCharacter character, int2 position) {
			var isSolid = character._character.IsSolid;
			// _delta is zeroed first, so a refused move leaves it reporting no movement.
			character._delta = int2.zero;
			// Moving a solid character onto its own cell is refused, because the index finds the
			// cell already taken by that character.
			if (isSolid && _characterAtPosition.ContainsKey(position)) {
				return false;
			}

			// The old cell must be removed before the new one is added. Otherwise the index would
			// keep a stale entry at the old cell.
			if (isSolid) {
				_characterAtPosition.Remove (character._position);
			}
			
			character._delta = position-character._position;

			if (isSolid) {
				_characterAtPosition.Add (position, character);
			}

			character._position = position;
			character.InvokeMove ();
			return true;
		}

		/// <summary>
		/// Wires the local player's callbacks into the health bars, the game camera and every skill
		/// panel; it runs once, when the player object is first built.
		/// </summary>
		public void SetLocalPlayerDelegateHooks() {
			
			Player p = (Player)_localPlayer._character;
			
			Gui.Bar.GuiHGPointBars healthBars = Game.Instance._guiManager._hitGeniusPointsPanel.GetComponent<Gui.Bar.GuiHGPointBars>();
			healthBars.ResetAndRegisterPlayerCallbacks(p);
			
			Game.Instance._gameCamera.RegisterPlayerCallbacks (p);
			
			foreach (UIPanel sk in Game.Instance._guiManager._skillPanels) {
				Gui.Combat.GuiDungeonSkills skillPanel = sk.GetComponent<Gui.Combat.GuiDungeonSkills>();
				skillPanel.RegisterPlayerCallbacks (p);
			}
		}

		public void DungeonCharacterReinitAIBehaviour(DungeonCharacter dungeonCharacter)
		{
			DungeonAIFactory.CreateAIBehaviour(dungeonCharacter);
		}

		public void AddPlayer (DungeonCharacter character)
		{
			if (_localPlayer != character) {
				_localPlayer = character;
			}
			// Listeners for HandleDungeonPlayerCreated run before the player is put in the lookups
			// and before the move event fires.
			HandleDungeonPlayerCreated.Invoke (_localPlayer);
			AddCharacterInternal (_localPlayer);
		}

		public void AddCharacter (DungeonCharacter character)
		{
			_beastsOnMap.Add (character);
			if (character._character.IsSolid) {
				_countVincibleBeasts++;
			}

			HandleDungeonCharacterCreated.Invoke (character);
			AddCharacterInternal (character);
		}

		public void AddObstacle (DungeonCharacter obstacle)
		{
			// Solid obstacles are dropped without registering them, so only walk-through obstacles
			// are listed.
			if (obstacle._character.IsSolid) {
				return;
			}

			_obstaclesOnMap.Add (obstacle);
			 
			HandleDungeonCharacterCreated.Invoke (obstacle);
			AddCharacterInternal (obstacle);
		}

		void AddCharacterInternal(DungeonCharacter character)
		{
			// DONT CHECK: never set to existing position
			if (character._character.IsSolid) {
				_characterAtPosition.Add (character._position, character);
			}

			_characterMapping.Add (character._character, character);
			// Dictionary.Add throws on an occupied cell. ForceCharacterToPosition then removes and
			// re-adds the same cell, which leaves a single entry and fires
			// HandleDungeonCharacterMove.
			ForceCharacterToPosition (character, character._position);
		}

		/// <summary>
		/// Unlike SetCharacterToPositionNoCheck, this does no occupancy test, does not set _delta
		/// and fires the floor's move event rather than the character's own.
		/// </summary>
		void ForceCharacterToPosition(DungeonCharacter character, int2 position) {
			
			if (character._character.IsSolid) {
				_characterAtPosition.Remove (character._position);
				_characterAtPosition.Add (position, character);
			}

			character._position = position;

			HandleDungeonCharacterMove.Invoke (character);
		}
		
		void DebugTestCode() {
		}
		
		public DungeonCharacter GetCharacterAtPosition(int2 position) {
			
			if(_characterAtPosition.ContainsKey(position)) {
				return _characterAtPosition[position];
			}
			return null;
		}

		/// <summary>
		/// If the map has no previous-floor stairs tile, the player stays where it is.
		/// </summary>
		public void SetPlayerToStairsPrevFloor(DungeonCharacter player) {
			int2 gotcha = new int2 ();

			if (_map.SearchCell ((char)Map.Tile.PrevFloor, ref gotcha)) {
				SetCharacterToPosition (player, gotcha);
			}
		}

		Player GetPlayer {
			get {
				return (Player)_localPlayer._character;
			}
		}

		public float GetFloorHeightAtPosition (int2 position)
		{
			return 0f;
		}

		/// <summary>
		/// Any tile that is not dirt floor or a stairs tile is raised, e.g. a wall cell gives 0 +
		/// 0.75 = 0.75.
		/// </summary>
		public float GetObstacleHeightAtPosition (int2 position)
		{
			float res = GetFloorHeightAtPosition (position);
			Map.Tile tile = _map.GetCell(position);
			if (tile != Map.Tile.DirtFloor && 
				tile != Map.Tile.NextFloor &&
				tile != Map.Tile.PrevFloor
			) {
				res += 0.75f; // raise wall objects
			}
			return res;
		}

		/// <summary>
		/// setOnNextFloor selects the next-floor stairs tile, otherwise the previous-floor one. If
		/// the map has neither, no player is created.
		/// </summary>
		public void CreatePlayerOnStairs(CharacterTemplate characterTemplate,  bool setOnNextFloor) {
			int2 gotcha = new int2 ();
			char tile = (char)(setOnNextFloor ? Map.Tile.NextFloor : Map.Tile.PrevFloor);

			if (_map.SearchCell (tile, ref gotcha)) {
				CreateLocalPlayer (characterTemplate, gotcha);
			}
		}

		public DungeonCharacter CreateCharacterInRandomRoom(CharacterTemplate characterTemplate, int playerFreeSpace = 0) {
			// The room index is drawn with a lower bound of 1, so room 0 is never picked. Corridor
			// rooms are redrawn until a non-corridor one comes up.
			DungeonRoom room = GetRooms [RandomValue (1, GetRooms.Count-1)];
			while (room.IsCorridor) {
				room = GetRooms [RandomValue (1, GetRooms.Count-1)];
			}
			return CreateCharacterInRoom (characterTemplate, room, playerFreeSpace);
		}

		/// <summary>
		/// Makes up to 100 random tries inside the room and keeps the first cell that is outside
		/// the free radius and accepted by CreateCharacter; null if every try fails.
		/// </summary>
		public DungeonCharacter CreateCharacterInRoom(CharacterTemplate characterTemplate, DungeonRoom room, int playerFreeSpace = 0) {

			DungeonCharacter character = null;

			int2 playerPosition = GetLocalPlayer._position;

			// distance to player
			int squareFreeSpace = playerFreeSpace * playerFreeSpace;

			// find a position
			for (int j = 0; j < 100 && character == null; ++j) {
				
				// give it a try
				int2 position = GetRandomRoomPosition (room);

				// distance to player
				if ((playerPosition - position).SquareLength > squareFreeSpace) {
					// Squared distances avoid a square root. With playerFreeSpace 3 the limit is
					// 9: an offset of (2,2) gives 8 and is rejected, (3,1) gives 10 and is
					// accepted. With 0, only the player's own cell is rejected.
					character = CreateCharacter (characterTemplate, position);
				}
			}
			return character;
		}

		/// <summary>
		/// Works like CreateCharacterInRoom, but CreateItem also refuses cells that already hold an
		/// item, or any solid character.
		/// </summary>
		public DungeonItem CreateItemInRoom(ItemTemplate itemTemplate, DungeonRoom room, int playerFreeSpace) {
			
			DungeonItem item = null;
			
			int2 playerPosition = GetLocalPlayer._position;
			
			// distance to player
			int squareFreeSpace = playerFreeSpace * playerFreeSpace;
			
			// find a position
			for (int j = 0; j < 100 && item == null; ++j) {
				
				// give it a try
				int2 position = GetRandomRoomPosition (room);
				
				// distance to player
				if ((playerPosition - position).SquareLength > squareFreeSpace) {
					item = CreateItem (itemTemplate, position);
				}
			}
			return item;
		}

		int2 GetRandomRoomPosition (DungeonRoom room)
		{
			// try to find a floor cell; fall back to the last try when none was found
			int2 pos = room.GetRandomPosition ();
			// The redraw budget is the room's area, e.g. 12 redraws for a 4 by 3 room; a room with
			// zero size gets none.
			for (int i = (room._size.x * room._size.y); 
				i > 0 && _map.GetCell (pos)!=Map.Tile.DirtFloor; 
				pos = room.GetRandomPosition(), i--) {
			}
			return pos;
		}

		internal DungeonItem TutorialCreateItem(ItemTemplate itemTemplate, int2 position) {
			return CreateItem (itemTemplate, position);
		}

		/// <summary>
		/// At most one item is created per cell; a character or wall in the cell also blocks it.
		/// </summary>
		DungeonItem CreateItem(ItemTemplate itemTemplate, int2 position) {
			
			if (_characterAtPosition.ContainsKey (position)) {
				return null;
			}
			
			if(!FreePosition(position)) {
				return null;
			}
			
			if (HasItemsAtPosition(position)) {
				return null;
			}
			
			Item item = new Item(itemTemplate);
			DungeonItem dungeonItem = new DungeonItem (item, position);
			AddItem(dungeonItem);
			
			return dungeonItem;
		}

		public void AddItem(DungeonItem item)
		{
			if (!_itemsAtPosition.ContainsKey (item._position)) {
				_itemsAtPosition.Add (item._position, new DungeonItem.List ());
			}
			
			_itemsAtPosition [item._position].Add (item);

			// Dictionary.Add throws on a duplicate key, so this log records the clash first.
			if (_itemMapping.ContainsKey (item._item)) {
				Debug.Log ("item mapping contains "+item._item+" di "+item+" >> "+_itemMapping[item._item]);
			}
			_itemMapping.Add (item._item, item);

			_itemsOnMap.Add (item);
			// The subscription is what lets a pickup remove the item from all three lookups;
			// ClearCharactersAndItems removes it again.
			item._item.HandlePickUpItem += OnPickUpItem;

			HandleDungeonItemCreated.Invoke (item);
		}
		
		/// <summary>
		/// Detaches itself and removes the item from the flat list, the mapping and its cell list.
		/// A cell whose list becomes empty is dropped.
		/// </summary>
		void OnPickUpItem(Item item)
		{
			DungeonItem di = _itemMapping [item];
			item.HandlePickUpItem -= OnPickUpItem;
			
			_itemsOnMap.Remove (di);
			_itemMapping.Remove (item);
			_itemsAtPosition [di._position].Remove (di);
			if(_itemsAtPosition [di._position].Count == 0) {
				_itemsAtPosition.Remove (di._position);
			}
		}

		public void PopulateDungeon (ref DungeonFloorSettings settings)
		{
			// Items are placed before monsters, using the same free radius around the player.
			PopulateWithItems (settings.NumChests, settings.PlayerFreeSpace);
			if (settings.Population != null && settings.Population.Count > 0) {

				settings.hasLimit = true;
				// add the start population
				for (int i = 0; i < settings.StartPopulation; i++) {
					// Each start monster is drawn from CurrentPopulation, so it uses up that
					// type's remaining count.
					settings.CreateMonsterFromPopulation (this, false);
				}

			} else if (!settings.IsBossRoom) {
			}

			Common.QRDebug.ScreenMessageQueue.LogMessage ("Application: run @ " + DateTime.Now);
		}
		
		/// <summary>
		/// Picks a room, again with a lower bound of 1, and a template from those listed for
		/// _currentFloor for each item. A placement that fails its 100 tries is skipped, so fewer
		/// than itemCount items can appear.
		/// </summary>
		void PopulateWithItems (int itemCount, int playerFreeSpace)
		{
			ItemTemplate.List itemTemplates = new ItemTemplate.List ();
			itemTemplates.Clear ();
			itemTemplates.AddRange (MasterPool.ItemTemplatePool.GetItemsOnFloor (_currentFloor));
			
			for (int i=0; i<itemCount; ++i) {
				DungeonRoom room = _rooms [RandomValue (1, _rooms.Count-1)];

				ItemTemplate itemTemplate = itemTemplates [RandomValue (itemTemplates.Count)];
				CreateItemInRoom (itemTemplate, room, playerFreeSpace);
			}
		}

		/// <summary>
		/// Any tile other than the four wall or solid kinds counts as a path, stairs included. This
		/// is a separate test from FreePosition, which asks Map.IsWallAt.
		/// </summary>
		public bool IsFloorPathAt(int2 position)
		{
			Map.Tile cell = _map.GetCell(position.x, position.y);
			return ((cell != Map.Tile.DirtWall) && (cell != Map.Tile.StoneWall) && (cell != Map.Tile.Through) && (cell != Map.Tile.Solid));
		}

		#region [ Floor builder ]

		/// <summary>
		/// Appends to the existing rooms, so ClearFloor must run first when a floor is rebuilt.
		/// </summary>
		internal void SetRooms(List<DungeonRoom> rooms) {
			_rooms.AddRange (rooms);
		}

		internal void SetDoors(List<DungeonDoor> _doors) {
			foreach (DungeonDoor door in _doors) {
				// When two doors share a cell, the first one is kept.
				if (!_doorAtPosition.ContainsKey (door._position)) {
					_doorAtPosition.Add (door._position, door);
				}
			}
		}

		/// <summary>
		/// Returns the first room whose bounds, walls included, contain the cell, or -1. Rooms that
		/// share a wall line resolve to the lower index.
		/// </summary>
		internal int GetRoomIndex (int2 position)
		{
			for (int i = 0; i < GetRooms.Count; ++i) {
				DungeonRoom room = GetRooms [i];
				if (room.Contains (position)) {
					return i;
				}
			}
			return -1;
		}



		#endregion
	}
}
