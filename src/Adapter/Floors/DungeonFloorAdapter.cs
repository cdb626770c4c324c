using System;
using System.Collections.Generic;
using UnityEngine;

using Adapter.Characters;
using Adapter.Items;

using Common;
using QRDebug = Common.QRDebug;
using Core;
using Events;
using GameState;
using MathExtension;
using Model.Dungeon;
using Model.RPG.Characters;
using View.Camera;
using View.Dungeon;

// this is the frontend-adapter for all things that has to do with
// the current floor layout. It handles movement and activities
// for floors and related things that are on them.

namespace Adapter.Floors
{
public class DungeonFloorAdapter
{
	public enum ErodeType
	{
		View,
		ForceErode,
		ForceNonErode
	};

	DungeonCharacterAdapter.List _characterAdapters = new DungeonCharacterAdapter.List ();
	DungeonItemAdapter.List _itemAdapters = new DungeonItemAdapter.List ();
	
	Dictionary<Character, DungeonCharacterAdapter> _dungeonCharacterAdpaterDict = new Dictionary<Character, DungeonCharacterAdapter> ();
	
	public DungeonFloorView _dungeonFloorView;
	
	public AbstractDungeonBuilder _dungeonBuilder;
	public DungeonFloor _dungeonFloor;
	
	public bool _visibilityDoorIsBlocking;
	
	DungeonPlayerAdapter _playerAdapter = null;
	Pathfinder.AbstractPath.IsFloorAndVisibleAtDelegate _isFloorVisibleAt = null;
	
	public DungeonFloorAdapter ()
	{
		// model
		_dungeonFloor = new DungeonFloor ();
		
		// view
		_dungeonFloorView = new DungeonFloorView ();
		
		// The constructor registers this instance as the global floor adapter, so the most
		// recently constructed one replaces any earlier one.
		MasterAdapter.FloorAdapter = this;
		
		// events
		_dungeonFloor.HandleDungeonCharacterCreated += OnCharacterCreated;
		// The player gets its own creation event, so the player adapter is created by
		// OnPlayerCreated and not by OnCharacterCreated.
		_dungeonFloor.HandleDungeonPlayerCreated += OnPlayerCreated;
		_dungeonFloor.HandleDungeonCharacterMove += OnCharacterMove;
		_dungeonFloor.HandleDungeonCharacterRemoved += OnCharacterRemoved;

		_dungeonFloor.HandleDungeonItemCreated += OnItemCreated;
	}

	#region properties
	public DungeonPlayerAdapter GetPlayer { get { return _playerAdapter; } }
	public DungeonCharacterAdapter.List GetCharacters { get { return _characterAdapters; } }
	public Pathfinder.AbstractPath.IsFloorAndVisibleAtDelegate IsFloorAndVisibleAt { get { return _isFloorVisibleAt; } }
	#endregion
	#region floors and maps

	/// <summary>
	/// This unhooks adapter handlers before the adapters are dropped. Without that step, the
	/// discarded adapters would keep reacting to events from a character or item that still exists,
	/// such as the player carried over to the next floor.
	/// </summary>
	void ClearCharactersAndItems ()
	{
		_dungeonFloor.ClearCharactersAndItems ();

		// unhook handlers
		if (_playerAdapter != null) {
			_playerAdapter.UnhookDungeonCharacterHandles ();
		}

		foreach (DungeonCharacterAdapter characterAdapter in _characterAdapters) {
			characterAdapter.UnhookDungeonCharacterHandles ();
		}
		
		foreach (DungeonItemAdapter itemAdapter in _itemAdapters) {
			itemAdapter.UnhookDungeonItemHandles ();
		}

		// kill adapters
		_playerAdapter = null;
		
		_characterAdapters.Clear ();
		_itemAdapters.Clear ();
		
		_dungeonCharacterAdpaterDict.Clear ();
	}

	#endregion
	#region character handles

	public void OnCharacterCreated (DungeonCharacter character)
	{
		// create character adapter
		var adapter = new DungeonCharacterAdapter (character);
		
		_characterAdapters.Add (adapter);
		// A character that is created in a doorway opens that door straight away.
		PlayDoorAnimationAt (character._position, character._delta, true);

		// store in character adapter dict
		_dungeonCharacterAdpaterDict.Add (adapter.GetCharacter, adapter);
	}

	public void OnPlayerCreated (DungeonCharacter character)
	{
		// create player adapter
		var adapter = new DungeonPlayerAdapter (character);
		
		// The player is always put at index 0, so it is the first entry seen when iterating over
		// character adapters.
		_characterAdapters.Insert (0, adapter);
		_playerAdapter = adapter;
		
		// attach OnMoveFinished so position can be checked for stairs after move
        _playerAdapter.GetDungeonCharacter.HandleDungeonCharacterMoveFinished -= OnPlayerMoveFinished;
		_playerAdapter.GetDungeonCharacter.HandleDungeonCharacterMoveFinished += OnPlayerMoveFinished;

		// store in character adapter dict
		_dungeonCharacterAdpaterDict.Add (adapter.GetCharacter, adapter);
	}

	void OnPlayerMoveFinished ()
	{
		// Stairs are checked only after a move has finished, so the floor switch never happens in
		// the middle of a move animation.
		CheckAndUseStairs (GetPlayer.Position);
	}

	/// <summary>
	/// This throws if the character has no adapter, because the dictionary indexer in
	/// GetCharacterAdapter throws on a missing key.
	/// </summary>
	public void OnCharacterRemoved (DungeonCharacter character)
	{
		// get the character adapter
		DungeonCharacterAdapter characterAdapter = GetCharacterAdapter (character._character);

		// remove character adapter
		_characterAdapters.Remove (characterAdapter);

		// remove from character adapter dict
		_dungeonCharacterAdpaterDict.Remove (characterAdapter.GetCharacter);
	}
	
	public void OnCharacterMove (DungeonCharacter character)
	{
		// character should have moved away from last position
		PlayDoorAnimationAt (character._position - character._delta, character._delta, false);
		PlayDoorAnimationAt (character._position, character._delta, true);
		 
	}

	void PlayDoorAnimationAt (int2 position, int2 delta, bool open)
	{
		
		// no door
		if (!_dungeonFloorView._dungeonDoors.ContainsKey (position))
			return;
		
		DungeonDoorView door = _dungeonFloorView._dungeonDoors [position];
		if (open) {
			// The swing direction follows the move: for a door that opens horizontally, a move
			// with negative x swings it to the negative side. A roll of 0 or 1 from Range(0,10) is
			// 2 in 10, which flips the swing for about 20% of openings.
			bool doorsOpensNegative = (!door.OpensHorizontal && delta.y < 0) || (door.OpensHorizontal && delta.x < 0);
			
			//give it a random chance to do it differently
			if (UnityEngine.Random.Range (0, 10) < 2)
				doorsOpensNegative = !doorsOpensNegative;
			
			door.OpenDoor (doorsOpensNegative);
		} 
		// closing a door
		else {
			// keep open -- items allways keep door open...
			if (_dungeonFloor.HasItemsAtPosition(position))
                return;

			// close it then...
			door.CloseDoor ();
		}
	}
	#endregion
	#region item handles

	public void OnItemCreated (DungeonItem item)
	{
		// create item adapter
		var adapter = new DungeonItemAdapter (item);
		
		_itemAdapters.Add (adapter);

		adapter.HandleDestroyView += OnItemDestroyView;
	}

	public void OnItemDestroyView (DungeonItemAdapter itemAdapter)
	{
		_itemAdapters.Remove (itemAdapter);
	}
	#endregion
	#region create floor and map

	public void GenerateMap (DungeonFloor.MapType type)
	{
		GenerateMap (type, ErodeType.View);
	}

	/// <summary>
	/// erodeType is not read here. The Dungeon case always builds without erosion.
	/// </summary>
	public void GenerateMap (DungeonFloor.MapType mapType, ErodeType erodeType)
	{
		// create a new map
		CreateMap ();
		
		switch (mapType) {
		case DungeonFloor.MapType.Cave:
			MakeCavernLevel ();
			break;
			
		case DungeonFloor.MapType.Dungeon:
			MakeDungeonLevel (false);
			break;
		}
		
	}

	void CreateMap ()
	{
		// This reuses the width and height already stored on the floor model. Use the overload
		// that takes a seed to set a new size.
		_dungeonFloor._map = new Tools.LevelGenerator.Map (_dungeonFloor._width, _dungeonFloor._height);
	}
	public void CreateMap (int width, int height, int seed)
	{
		// Init the model
		_dungeonFloor._width = width;
		_dungeonFloor._height = height;
		
		_dungeonFloor._map = new Tools.LevelGenerator.Map (width, height, seed);
	}
	public void MakeCavernLevel ()
	{
		_dungeonFloor._mapType = DungeonFloor.MapType.Cave;

		// no erosion for caverns
		_dungeonFloor._mapErode = false;
		
		// Caverns go back to the default wall test, because a dungeon floor built earlier replaces
		// it with IsDungeonWall.
		Tools.LevelGenerator.Map.ResetDelegateIsWallAt ();
		
		Tools.LevelGenerator.Cavern.MakeCavern (_dungeonFloor._map, 40);
		
		_isFloorVisibleAt = IsPathCaveFloorAndVisible;
		
		_dungeonFloorView.MakeLevelMapTiles (null, _dungeonFloor);
	}

	public void MakeDungeonLevel (bool erode)
	{
		MakeDungeonLevel (erode, false);
	}

	public void MakeDungeonLevel (bool erode, bool bossDungeon)
	{
		// new floor of dungeon
		_dungeonFloor._mapType = DungeonFloor.MapType.Dungeon;
		_dungeonFloor._mapErode = erode;
		
		_dungeonFloor.ClearFloor ();
		
		// create layout
		_dungeonBuilder = new DungeonBuilderLayoutOneRoom (_dungeonFloor._map, _dungeonFloor._map._rand);
		
		_dungeonBuilder.MakeDungeon (_dungeonFloor._currentFloor, _dungeonFloor._numRooms, erode, bossDungeon);
		
		// On dungeon floors every tile counts as floor and visible for pathing. Only caverns use a
		// real visibility test.
		_isFloorVisibleAt = delegate(int2 x) {
			
			return true;
		};  
		// text layout:
		string seedText = string.Format ("{0:n0}", _dungeonFloor._map._seed);
		QRDebug.ScreenMessageQueue.LogMessage ("Dungeon layout : Seed " + seedText + "  Layout " + _dungeonFloor._width + "x" + _dungeonFloor._height + "  Objects " + _dungeonBuilder._numRooms);
		
		// The static wall test is set before the tiles are built, so pathfinding on this floor
		// uses the dungeon's wall tiles.
		Tools.LevelGenerator.Map.SetDelegateIsWallAt (IsDungeonWall);
		_dungeonFloorView.MakeLevelMapTiles (_dungeonBuilder, _dungeonFloor);
	}

	public void ClearFloorAndCharacters ()
	{
		ClearCharactersAndItems ();
		_dungeonFloor.ClearFloor ();
	}
	public void PopulateDungeon ()
	{
		DungeonFloorSettings settings = Game.Instance.CurrentFloorSettings;
		
		// settings is a struct copy passed by ref, so the exit found below is stored in this local
		// copy and not in Game.Instance.CurrentFloorSettings.
		_dungeonFloor.PopulateDungeon (ref settings);

		if (settings.hasLimit) {
			// On a floor with a limit, the exit cell is made Solid so it blocks movement, and a
			// door part is placed on it. The result of the search is ignored, so if no NextFloor tile
			// exists the door goes at (0,0).
			GetPositionOfTileType ((char)Tools.LevelGenerator.Map.Tile.NextFloor, out settings.exit);
			_dungeonFloor._map.SetCell (settings.exit, Tools.LevelGenerator.Map.Tile.Solid);
			GameObject floorLayout = GameObject.Find ("Floor Layout");
			DungeonFloorSettings._door = _dungeonFloorView.AddRoomPart (floorLayout, "door_element", settings.exit, 2);
		}
		
		ObstructDungeon ();
		
	}
	public void ObstructDungeon ()
	{
		foreach (DungeonRoom room in _dungeonFloor.GetRooms) {
			if (room._definition != null)
				room._definition._obstacles.GenerateObstacles (room._position, _dungeonFloor._map._rand);
		}
	}
	public void InitOnLoadSaveGame ()
	{
		DungeonFloorSettings settings = Game.Instance.CurrentFloorSettings;
		
		// This repeats the exit setup from PopulateDungeon, because a loaded floor is not
		// populated again but still needs its exit door.
		if (settings.hasLimit) {
			GetPositionOfTileType ((char)Tools.LevelGenerator.Map.Tile.NextFloor, out settings.exit);
			_dungeonFloor._map.SetCell (settings.exit, Tools.LevelGenerator.Map.Tile.Solid);
			GameObject floorLayout = GameObject.Find ("Floor Layout");
			DungeonFloorSettings._door = _dungeonFloorView.AddRoomPart (floorLayout, "door_element", settings.exit, 2);
		}
	}
	public bool GetPositionOfTileType (char tileType, out int2 position)
	{
		position = int2.zero;
		return _dungeonFloor._map.SearchCell (tileType, ref position);
	}


	void TriggerPlayerPosition ()
	{
		// Move the player to start the game; 
		// should eventually trigger actions upon walking into the room.
		_dungeonFloor.MoveCharacterToPosition (_playerAdapter.GetDungeonCharacter, _playerAdapter.Position);
		
		UpdateVisibility ();
	}

	public void CheckAndUseStairs (int2 position)
	{
		// Only NextFloor has any effect. PrevFloor stairs are recognised but do nothing.
		switch (_dungeonFloor._map.GetCell (position.x, position.y)) {
		case Tools.LevelGenerator.Map.Tile.NextFloor:
			Game.Instance.StopVisualEffectsBeforeNewFloor ();
			UseStairsNextFloor ();
			break;
			
		case Tools.LevelGenerator.Map.Tile.PrevFloor:
			break;
		}
		
		
	}
	
	void CreateNewFloorForPlayer (DungeonCharacter player, char tileType)
	{
		// then create another dungeon level
		GenerateMap (DungeonFloor.MapType.Dungeon);

		// move the player to the new position
		int2 position;
		// If the map has no arrival tile, the player keeps its position from the previous floor.
		if (GetPositionOfTileType (tileType, out position)) {
			player._position = position;
		}

		// Old adapters are cleared after the map is generated but before the player is added, so
		// the re-added player gets a new adapter with its handler hooked.
		ClearCharactersAndItems ();

		_dungeonFloor.AddPlayer (player);

		// add all things
		PopulateDungeon ();
	}
	
	void CreateBossFloorForPlayer (DungeonCharacter player, char tileType)
	{
		// create a boss dungeon level
		CreateMap ();
		MakeDungeonLevel (false, true);

		// move the player to the new position
		int2 position;
		if (GetPositionOfTileType (tileType, out position)) {
			player._position = position;
		}

		ClearCharactersAndItems ();

		// add player
		_dungeonFloor.AddPlayer (player);

		// A boss floor gets a limited exit and an empty population, so PopulateDungeon adds no
		// regular monsters.
		Game.Instance.CurrentFloorSettings.hasLimit = true;
		Game.Instance.CurrentFloorSettings.Population = new Dictionary<string, int> ();


		// add all things
		PopulateDungeon ();

		// add bosses here
		string[] bossTypes = Game.Instance.CurrentFloorSettings.BossTypeName.Split (',');

		foreach (string bossType in bossTypes) {
			CharacterTemplate.List list = MasterPool.CharacterTemplatePool.GetBestiaryByType (bossType);

			int playerFreeSpace = Game.Instance.CurrentFloorSettings.PlayerFreeSpace;
			DungeonCharacter boss = null;

			// Each failed placement halves the free space around the player, for example 8, 4, 2,
			// 1, 0. After the attempt at 0 the loop gives up, so a boss can end up missing.
			while (boss == null) {
				boss = _dungeonFloor.CreateCharacterInRandomRoom (list.GetRandomTemplate (_dungeonFloor._map._rand), playerFreeSpace);

				// if creating the character did not work, then halve the free space and try again
				if (playerFreeSpace == 0)
					break;

				playerFreeSpace >>= 1;
			}

			if (boss != null)
				boss._character.SetWasAttackFlag = false;
		}

	}
	
	void UseStairsNextFloor ()
	{
		// Score arrays are indexed from zero, while floor numbers appear to start at 1, so floor 3
		// reads index 2.
		int floor = _dungeonFloor._currentFloor - 1;

		string eventType = "level";

		Dictionary<string, object> data = new Dictionary<string, object> ();

		data.Add ("number", _dungeonFloor._currentFloor);
		data.Add ("score.beasts", Game.GetScoreData._monsterPerFloor [floor]);
		data.Add ("score.tested", Game.GetScoreData._questionsAskedPerFloor [floor]);
		data.Add ("score.correct", Game.GetScoreData._questionsCorrectPerFloor [floor]);
		data.Add ("steps", _playerAdapter.GetDungeonCharacter._age - Game.GetScoreData._stepsTaken);

		Analytics.CustomEvent (eventType, data);

		MasterAudio.PlaySound ("LevelComplete");

		// fire remove command to remove the character(s)
		_playerAdapter.GetDungeonCharacter.InvokeRemoved ();

		// get the player..
		DungeonCharacter player = _dungeonFloor.GetLocalPlayer;
        player._refCount = 0;

		// create a new floor of dungeon
		bool wasBossFloor = Game.Instance.CurrentFloorSettings.IsBossRoom;

		// The floor number has to be increased before Init, so the new settings, including whether
		// this is a boss floor, match the floor being entered.
		_dungeonFloor._currentFloor++;

		// init new floor settings
		Game.Instance.CurrentFloorSettings.Init ();

		if (Game.Instance.CurrentFloorSettings.IsBossRoom) {
			// Music changes only when crossing between boss and non-boss floors, so consecutive
			// floors of the same kind keep their playlist.
			if (!wasBossFloor)
				Game.Instance._musicController.StartPlaylist ("BossFight");

			CreateBossFloorForPlayer (player, (char)Tools.LevelGenerator.Map.Tile.PrevFloor);
			Game.GetGameStateStack.PushState (GameState.GameStateStack.State.BossFight);
		} else {
			if (wasBossFloor)
				Game.Instance._musicController.StartPlaylist ("Explore");

			CreateNewFloorForPlayer (player, (char)Tools.LevelGenerator.Map.Tile.PrevFloor);
			
		}

		// Score is reset and the game saved only after the new floor is fully built, so the save
		// holds the new floor.
		Game.GetScoreData.ResetForNewFloor (_dungeonFloor._currentFloor);
		Game.Instance.SaveGame ();


		// trigger enter for new level 
		Game.GetGameStateStack.GetCurrentGameState.Enter ();

		// This runs last, after the game state has been entered, so room triggers and visibility
		// apply to the finished floor.
		TriggerPlayerPosition ();

	}
	
	void UseStairsPrevFloor ()
	{
	}

	public void UpdateVisibility ()
	{
		foreach (DungeonCharacterAdapter characterAdapter in _characterAdapters) {
			characterAdapter.UpdateVisibility ();
		}

		foreach (DungeonItemAdapter itemAdapter in _itemAdapters) {
			itemAdapter.UpdateVisibility ();
		}
	}

	public void RevealMap ()
	{
		//Does not include the outside walls.
		Color32 revealMapColor = new Color32 (5, 90, 128, Tools.LevelGenerator.Color32Map.Visibility.Hidden);

		// Skip the surrounding rows and columns;
		int rowEnd = _dungeonFloor._map._width - 1;
		int row = _dungeonFloor._map._height - 1;
		int index;
		for (int y = 1; y < row; y++) {
			index = y * _dungeonFloor._map._width + 1;
			for (int x = 1; x < rowEnd; x++) {
                bool visibilityUnknown = _dungeonFloorView._visibilityColorMap.GetCellValue(x, y).a == Tools.LevelGenerator.Color32Map.Visibility.Unknown;
                bool tileUsed = !_dungeonFloor._map.IsCell(x, y, Tools.LevelGenerator.Map.Tile.Unused);
				if (visibilityUnknown && tileUsed) {
					_dungeonFloorView._visibilityColorMap.SetCellValue (x, y, revealMapColor);
				}
				index++;
			}
		}

		_dungeonFloorView._visibilityColorMap.UpdateVisibilityMap ();
	}
	
	public void RevealBeasts ()
	{
		foreach (var dca in _characterAdapters) {
			_dungeonFloorView._visibilityColorMap.SetVisibilityFOV (dca.Position, 2);
			dca.GetDungeonView.EnableRenderer (true);
		}
		
		_dungeonFloorView._visibilityColorMap.UpdateVisibilityMap ();
		
	}
	bool IsDungeonWall (Tools.LevelGenerator.Map map, int x, int y)
	{
		// wall test used for pathfinding on a dungeon level

		Tools.LevelGenerator.Map.Tile tile = map.GetCell (x, y);
			// Unused tiles are treated as walls, as are the named wall and Solid tiles.
			return tile == Tools.LevelGenerator.Map.Tile.DirtWall
			|| tile == Tools.LevelGenerator.Map.Tile.StoneWall
			|| tile == Tools.LevelGenerator.Map.Tile.Unused
			|| tile == Tools.LevelGenerator.Map.Tile.Solid;
			
	}
	
	// Only used for caverns	
	public bool IsPathCaveFloorAndVisible (int2 position)
	{
		return _dungeonFloor._map.IsCell (position.x, position.y, Tools.LevelGenerator.Map.Tile.DirtFloor) && !(_dungeonFloorView._visibilityColorMap.GetCellValue (position.x, position.y).a == Tools.LevelGenerator.Color32Map.Visibility.Unknown);
	}

	public bool IsPathDungeonFloorAndVisible (int2 position)
	{
		return _dungeonFloor.IsFloorPathAt (position) && !(_dungeonFloorView._visibilityColorMap.GetCellValue (position.x, position.y).a == Tools.LevelGenerator.Color32Map.Visibility.Unknown);
	}
	
	#endregion
	#region utility
	/// <summary>
	/// Throws KeyNotFoundException when the character has no adapter on this floor.
	/// </summary>
	public DungeonCharacterAdapter GetCharacterAdapter (Character character)
	{
		// Find the DungeonCharacterAdapter for a character
		return _dungeonCharacterAdpaterDict [character];
	}
	#endregion
}
}
