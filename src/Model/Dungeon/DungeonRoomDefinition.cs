using System.Collections.Generic;
using MathExtension;
using UnityEngine;

namespace Model.Dungeon
{
	/// <summary>
	/// A room or corridor as authored in the "rooms" resource: {"rooms":[{...}]}, each entry with
	/// "name", "type" ("special", "room" or "corridor"), "floors" ("min-max" or "min"), "chance"
	/// (weight among the rooms allowed on a floor), optional "expand" (see
	/// DungeonRoomLayout.Expander), "parts", "flooritems", "wallitems" (asset names), the grids
	/// "maptile", "layout", "rotation" and optional "floordeco", "walldeco" (lists of rows, row i
	/// is y = i), and "obstacles" (as DungeonObstacleDefinition reads). Special rooms are found by
	/// name, in lower case.
	/// </summary>
	public class DungeonRoomDefinition
	{
		private static Dictionary<string, DungeonRoomDefinition> _specialRooms;
		private static List<DungeonRoomDefinition> _commonRooms;
		private static List<DungeonRoomDefinition> _commonCorridors;

		public string _name;
		public bool _isCorridor;
		public Range _floors = new Range(1, 19999);
		public int _chance = 1;
		public DungeonRoomLayout.Expander _layoutexpander;
		public string[] _parts;
		public string[] _flooritems;
		public string[] _wallitems;
		public DungeonObstacleDefinition _obstacles = new DungeonObstacleDefinition();

		/// <summary>
		/// Special rooms by lower-case name.
		/// </summary>
		public static Dictionary<string, DungeonRoomDefinition> GetSpecialRoomNames
		{
			get { return _specialRooms; }
		}

		public static void LoadRoomDefinitions()
		{
			_specialRooms = new Dictionary<string, DungeonRoomDefinition>();
			_commonRooms = new List<DungeonRoomDefinition>();
			_commonCorridors = new List<DungeonRoomDefinition>();
			TextAsset asset = Resources.Load("rooms") as TextAsset;
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>;
			foreach (Dictionary<string, object> entry in (List<object>)json["rooms"])
			{
				DungeonRoomDefinition room = ReadFromJson(entry);
				string type = entry.ContainsKey("type") ? System.Convert.ToString(entry["type"]) : "room";
				if (type == "special")
				{
					_specialRooms[room._name.ToLower()] = room;
				}
				else if (room._isCorridor)
				{
					_commonCorridors.Add(room);
				}
				else
				{
					_commonRooms.Add(room);
				}
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name.
		/// </summary>
		public static DungeonRoomDefinition GetSpecialRoom(string name)
		{
			return GetSpecialRoomNames[name.ToLower()];
		}

		/// <summary>
		/// chance (0-99) picks among the rooms allowed on the floor by their weights.
		/// </summary>
		public static DungeonRoomDefinition GetCommonRoomInFloor(int floor, int chance)
		{
			return PickInFloor(_commonRooms, floor, chance);
		}

		public static DungeonRoomDefinition GetCommonCorridorInFloor(int floor, int chance)
		{
			return PickInFloor(_commonCorridors, floor, chance);
		}

		private static DungeonRoomDefinition PickInFloor(List<DungeonRoomDefinition> all, int floor, int chance)
		{
			List<DungeonRoomDefinition> candidates = all.FindAll(r => r._floors._min <= floor && floor <= r._floors._max);
			int total = 0;
			foreach (DungeonRoomDefinition room in candidates)
			{
				total += room._chance;
			}
			int pick = chance * total / 100;
			foreach (DungeonRoomDefinition room in candidates)
			{
				pick -= room._chance;
				if (pick < 0)
				{
					return room;
				}
			}
			return null;
		}

		private static DungeonRoomDefinition ReadFromJson(Dictionary<string, object> entry)
		{
			DungeonRoomDefinition room = new DungeonRoomDefinition();
			room._name = System.Convert.ToString(entry["name"]);
			room._isCorridor = entry.ContainsKey("type") && System.Convert.ToString(entry["type"]) == "corridor";
			if (entry.ContainsKey("floors"))
			{
				room._floors = Tools.Convert.ConvertToRange(System.Convert.ToString(entry["floors"]));
			}
			if (entry.ContainsKey("chance"))
			{
				room._chance = System.Convert.ToInt32(entry["chance"]);
			}
			room._parts = ReadStrings(entry, "parts");
			room._flooritems = ReadStrings(entry, "flooritems");
			room._wallitems = ReadStrings(entry, "wallitems");
			Dictionary<string, string[]> grids = new Dictionary<string, string[]>();
			foreach (string grid in new string[] { "maptile", "layout", "rotation", "floordeco", "walldeco" })
			{
				if (entry.ContainsKey(grid))
				{
					grids[grid] = ReadStrings(entry, grid);
				}
			}
			int expand = entry.ContainsKey("expand") ? System.Convert.ToInt32(entry["expand"]) : 0;
			room._layoutexpander = new DungeonRoomLayout.Expander(grids, expand);
			if (entry.ContainsKey("obstacles"))
			{
				room._obstacles.ReadFromJsonDictionary((List<object>)entry["obstacles"]);
			}
			return room;
		}

		private static string[] ReadStrings(Dictionary<string, object> entry, string key)
		{
			List<string> result = new List<string>();
			if (entry.ContainsKey(key))
			{
				foreach (object value in (List<object>)entry[key])
				{
					result.Add(System.Convert.ToString(value));
				}
			}
			return result.ToArray();
		}
	}
}
