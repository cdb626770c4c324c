using Model.Dungeon;
using Model.Dungeon.AI;
using Tools;
using Tools.LevelGenerator;
using MathExtension;
using Model.RPG.Characters;
using Model.RPG.Characters.Effects;
using Model.RPG.Items;
using System.Collections.Generic;
using Adapter.Floors;
using Adapter.Characters;
using Core;
using System;
using Tools.IO;



namespace GameData
{

	/// <summary>
	/// class for storing floor information
	/// </summary>
	public class FloorData
	{
		/// <summary>
		/// start marker for reading and writing data
		/// </summary>
		public const string FloorMarker="flr>";

		/// <summary>
		/// floor seed
		/// </summary>
		public int _mapSeed;

		/// <summary>
		/// floor width
		/// </summary>
		public int _mapWidth;

		/// <summary>
		/// floor height
		/// </summary>
		public int _mapHeight;

		/// <summary>
		/// floor type of the level
		/// </summary>
		public int _mapType;

		/// <summary>
		/// combine floor erosion 0 = no, 1 = yes
		/// </summary>
		public int _mapErode;

		/// <summary>
		/// store beast characters to serialize on the floor
		/// </summary>
		public DungeonCharacter.List _beasts = new DungeonCharacter.List();

		/// <summary>
		/// store obstacle characters to serialize on the floor
		/// </summary>
		public DungeonCharacter.List _obstacles = new DungeonCharacter.List();

		/// <summary>
		/// store items to serialize on the floor
		/// </summary>
		public DungeonItem.List _items = new DungeonItem.List();

		/// <summary>
		///  store visible fields to serialize on the floor
		/// </summary>
		public List<int2> _visbility = new List<int2>();

		/// <summary>
		/// restoration time currently still uses path from levelselect, so store it here
		/// </summary>
		protected string _pathRestore;

		public FloorData(){}

		/// <summary>
		/// check if this floor data contains valid data for floor generation.
		/// </summary>
		public bool IsValid
		{
			// A zero height is taken to mean no floor was stored, since a new FloorData starts
			// with all fields at zero.
			get{return _mapHeight > 0;}
		}

		/// <summary>
		/// store floor data from the currently active floor.
		/// </summary>
		public void StoreFloorData()
		{
			DungeonFloorAdapter floor = Game.Instance.GetFloorAdapter;
			DungeonFloor dungeon = floor._dungeonFloor;
			_beasts.Clear();
			_obstacles.Clear();
			_items.Clear();

			_mapWidth = dungeon._map._width;
			_mapHeight = dungeon._map._height;
			_mapSeed = dungeon._map._seed;
			_mapType = (int)dungeon._mapType;
			_mapErode = dungeon._mapErode?1:0;
			_beasts.AddRange(dungeon.GetBeasts);				
			_obstacles.AddRange(dungeon.GetObstacles);
			_items.AddRange(dungeon.GetItems);

			Color32Map visibilityMap = floor._dungeonFloorView._visibilityColorMap;
			visibilityMap.MapToIntList(ref _visbility);
		}

		/// <summary>
		/// restore floor data into currently selected floor.
		/// </summary>
		public void RestoreFloorData(DungeonFloorAdapter floorAdapter, DungeonCharacter player)
		{
			// The order matters: the map is rebuilt before anything is placed on it, obstacles are
			// filled in before beasts, and the adapter finishes setup last.
			RestoreDungeon(floorAdapter);
			RestorePlayer(floorAdapter,player);
			RestoreObstacles(floorAdapter);
			RestoreBeasts(floorAdapter);
			RestoreItems(floorAdapter);
			floorAdapter.InitOnLoadSaveGame();
		}

		/// <summary>
		/// Generates the dungeon level.
		/// </summary>
		private void RestoreDungeon(DungeonFloorAdapter floorAdapter)
		{
			DungeonFloor dungeon = floorAdapter._dungeonFloor;
			bool isBossLevel = Game.Instance.CurrentFloorSettings.IsBossRoom;
			// The map is regenerated from the same size and seed, so the layout matches the saved
			// one without storing tiles.
			dungeon.ClearCharactersAndItems();
			
			floorAdapter.CreateMap(_mapWidth, _mapHeight, _mapSeed);
			floorAdapter.MakeDungeonLevel(false, isBossLevel);

			Color32Map visibilityMap = floorAdapter._dungeonFloorView._visibilityColorMap;
			// Visibility must be applied after MakeDungeonLevel, because the floor view is created
			// by that step.
			visibilityMap.IntListToMap(_visbility);
			floorAdapter._dungeonFloorView._visibilityColorMap.UpdateVisibilityMap();
		}

		/// <summary>
		/// Adds and spawns the player.
		/// </summary>
		private void RestorePlayer(DungeonFloorAdapter floorAdapter, DungeonCharacter player)
		{
			DungeonFloor dungeon = floorAdapter._dungeonFloor;
			dungeon.AddPlayer(player);
			DungeonCharacterAdapter dungeonPlayer = floorAdapter.GetCharacterAdapter(player._character);
			if(player._character.HasStunningEffect())
			{
				Game.Instance._visualEffectPool.StartClonedVisualEffect("FreezeOverlay", dungeonPlayer);
			}
			dungeon.SetLocalPlayerDelegateHooks();
		}

		/// <summary>
		/// restore obstacle information into the floor
		/// </summary>
		private void RestoreObstacles(DungeonFloorAdapter floorAdapter)
		{
			DungeonFloor dungeon = floorAdapter._dungeonFloor;
			int index = 0;
			// The obstacles created here are matched to the saved stubs by index, which only works
			// if generation places them in the same order each time.
			floorAdapter.ObstructDungeon();
			foreach(DungeonCharacter storedObstacle in _obstacles)
			{
				DungeonCharacter obstacle = floorAdapter._dungeonFloor.GetObstacles[index];
				obstacle._direction = storedObstacle._direction;
				obstacle._position = storedObstacle._position;
				obstacle._age = storedObstacle._age;
				int special = storedObstacle._delta.y;
				if(obstacle._character._internalTemplate._attr._AI.StartsWith("special"))
				{
					DungeonSpecialAI specialAI = obstacle.MovementAI as DungeonSpecialAI;
					specialAI.GetCurrentIndex = special;
				}
				DungeonCharacterAdapter dungeonObstacle = floorAdapter.GetCharacterAdapter(obstacle._character);
				dungeonObstacle.GetDungeonView.SetInitialOrientation(90f * obstacle._direction);
				dungeonObstacle.GetDungeonView.SetInitialPosition(obstacle._position);
				index++;
				// The loop ends once the generated obstacles run out while saved stubs remain; the
				// mismatch is logged rather than thrown.
				if(index >= dungeon.GetObstacles.Count && index < _obstacles.Count)
				{
					Common.QRDebug.ScreenMessageQueue.LogException(new Exception("more obstacle stubs than real ones ("+_obstacles.Count+"/"+dungeon.GetObstacles.Count+")."));
					break;
				}
			}
		}

		/// <summary>
		/// restore beast information into the floor
		/// </summary>
		private void RestoreBeasts(DungeonFloorAdapter floorAdapter)
		{
			DungeonFloor dungeon = floorAdapter._dungeonFloor;
			foreach(DungeonCharacter beast in _beasts)
			{
				// The AI must be reinitialised before the saved delta values are applied, because
				// the state below is written into that AI.
				dungeon.DungeonCharacterReinitAIBehaviour(beast);
				dungeon.AddCharacter(beast);
				DungeonCharacterAdapter dungeonBeast = floorAdapter.GetCharacterAdapter(beast._character);
				dungeonBeast.SetupCharacterData();
				//DungeonCharacter have additional save file data, store frozen state in delta-x, storing level ai information in delta-y
				int special = beast._delta.x;
				// A beast with no saved stun is woken up and unfrozen, in case it had a sleep AI.
				if(special == 0)
				{
					DungeonSleepAI sleepAI = beast.MovementAI as DungeonSleepAI;
					if(sleepAI != null)
					{
						sleepAI.IsAwake = true;
						beast._character._effects.RemoveEffect("freeze");
						dungeonBeast.GetDungeonView.PlayIdle();
					}
				}
				else
				{
					CharacterEffectFreeze freezingEffect = new CharacterEffectFreeze();
					freezingEffect._roundCountdown = special & 0xFFFF;
					beast._character._effects.AddSpecialEffectValue("freeze", freezingEffect);
					// Both flag bits are tested, so a frozen value, which shares only bit 24, is
					// never taken for sleeping.
					if( (special & CharacterRWData.IsSleeping) == CharacterRWData.IsSleeping)
					{
						Core.Game.Instance._visualEffectPool.StartClonedVisualEffect("SleepOverlay", dungeonBeast);
					}
					else
					{
						// A frozen beast with a sleep AI is marked awake, so it does not fall back
						// to sleeping when the freeze ends.
						DungeonSleepAI sleepAI = beast.MovementAI as DungeonSleepAI;
						if(sleepAI != null)
						{
							sleepAI.IsAwake = true;
						}
						Core.Game.Instance._visualEffectPool.StartClonedVisualEffect("FreezeOverlay", dungeonBeast);
					}
				}

				int aiSpecial = beast._delta.y;
				if(beast._character._internalTemplate._attr._AI.StartsWith("special"))
				{
					DungeonSpecialAI specialAI = beast.MovementAI as DungeonSpecialAI;
					specialAI.GetCurrentIndex = aiSpecial;
				}
			}
		}

		/// <summary>
		/// restore item information into the floor
		/// </summary>
		private void RestoreItems(DungeonFloorAdapter floorAdapter)
		{
			DungeonFloor dungeon = floorAdapter._dungeonFloor;
			foreach(DungeonItem item in _items)
			{
				dungeon.AddItem(item);
			}
		}

		/// <summary>
		/// read floor data from a file
		/// </summary>
		public void ReadFloorDataFromFile(BigEndianReader reader, int versionMinor)
		{
			reader.ReadAndCheckString(FloorMarker);
			// Five ints are counted as the core header, so any larger value marks extra ints for
			// newer fields, which are skipped.
			int extraInts = reader.ReadInt32()-5;
			_mapSeed = reader.ReadInt32();
			_mapWidth = reader.ReadInt32();
			_mapHeight = reader.ReadInt32();
			_mapType = reader.ReadInt32();
			_mapErode = reader.ReadInt32();
			for(;extraInts>0;extraInts--)
			{
				reader.ReadInt32();
			}
			//visible tiles
			int visibleFieldCount = reader.ReadInt32();
			_visbility.Clear();
			for(int i=0;i<visibleFieldCount;i++)
			{
				int2 tile;
				tile.x = reader.ReadInt32();
				tile.y = reader.ReadInt32();
				_visbility.Add(tile);
			}
			//beasts
			int beastCount = reader.ReadInt32();
			_beasts.Clear();
			for(int i=0;i<beastCount;i++)
			{
				DungeonCharacter beast = CharacterRWData.ReadBeastData(reader, versionMinor);
				_beasts.Add(beast);
			}
			//obstacles
			int obstacleCount = reader.ReadInt32();
			_obstacles.Clear();
			for(int i=0;i<obstacleCount;i++)
			{
				DungeonCharacter obstacle = CharacterRWData.ReadObstacleData(reader, versionMinor);
				_obstacles.Add(obstacle);
			}
			//items
			int itemCount = reader.ReadInt32();
			_items.Clear();
			// ReadItemData fills in the position through the ref argument; the same variable is
			// reused for every item.
			int2 position = int2.zero;
			for(int i=0;i<itemCount;i++)
			{
				Item item = ItemRWData.ReadItemData(reader, versionMinor, ref position);
				DungeonItem dungeonItem = new DungeonItem(item, position);
				_items.Add(dungeonItem);
			}			
		}

		/// <summary>
		/// write floor data into a file.
		/// </summary>
		public void WriteFloorData(BigEndianWriter writer)
		{
			writer.WriteString(FloorMarker);
			// The value must stay equal to the number of header ints written next, because the
			// reader subtracts 5 from it.
			writer.Write(5);//extra memory int32 = 5
			writer.Write(_mapSeed);
			writer.Write(_mapWidth);
			writer.Write(_mapHeight);
			writer.Write(_mapType);
			writer.Write(_mapErode);
			// Each tile is written as an x and y pair after the count, matching the read loop.
			writer.Write(_visbility.Count);//visible tiles
			foreach(int2 tile in _visbility)
			{
				writer.Write(tile.x);
				writer.Write(tile.y);
			}
			writer.Write(_beasts.Count);//beast count
			foreach(DungeonCharacter beast in _beasts)
			{
				CharacterRWData.WriteBeastData(writer, beast);
			}
			writer.Write(_obstacles.Count);//obsatcle count
			foreach(DungeonCharacter obstacle in _obstacles)
			{
				CharacterRWData.WriteObstacleData(writer, obstacle);
			}
			writer.Write(_items.Count);//item count
			foreach(DungeonItem item in _items)
			{
				ItemRWData.WriteItemData(writer, item);
			}
		}
	}
}
