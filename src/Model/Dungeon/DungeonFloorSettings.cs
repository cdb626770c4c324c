/*
 * Holds per-floor spawn settings that are read from a key/value dictionary, and drives monster
 * creation from a population table of type names and counts. Init copies Population into
 * CurrentPopulation, so spawning can use up the copy while the original stays intact.
 * CreateMonsterFromPopulation picks a type, resolves a template and asks a DungeonFloor to place
 * it in a random room.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Common;
using Core;
using Model.RPG.Characters;
using MathExtension;


namespace Model.Dungeon
{
	using Game = Core.Game;

	[Serializable]
	public class DungeonFloorSettings
	{
		public int RoundsToNewMonster  = -1;
		public int StartPopulation = 0;
		public int NumChests = 0;
		public int NumMonstersInChest = 0;
		public string BossTypeName = string.Empty;
		public string DungeonAssetName = string.Empty;
		[NonSerialized]
		public int PlayerFreeSpace = 0;

		[NonSerialized]
		public int currentNumChest = 0;
		[NonSerialized]
		public Dictionary<string, int> Population = null;
		[NonSerialized]
		public Dictionary<string, int> CurrentPopulation = null;
		[NonSerialized]
		public bool hasLimit = false;

		public bool IsBossRoom {
			get {
				// Reads the boss name from the game's current floor settings, not from this
				// instance.
				return !string.IsNullOrEmpty(Game.Instance.CurrentFloorSettings.BossTypeName);
			}
		}
		[NonSerialized]
		public int2 exit = int2.zero;
		public static GameObject _door = null;

		/// <summary>
		/// Must run before CreateMonsterFromPopulation is called with useOriginal false; otherwise
		/// CurrentPopulation is null and nothing spawns.
		/// </summary>
		public void Init()
		{
			currentNumChest = NumChests;
			if (Population != null) {
				CurrentPopulation = new Dictionary<string, int>();
				
				foreach (KeyValuePair<string,int> kvp in Population) {
					CurrentPopulation.Add(kvp.Key, kvp.Value);
				}
			}
			if (!string.IsNullOrEmpty (DungeonAssetName)) {
				string fixDungeonName = DungeonAssetName.ToLower ();
				Game.Instance._currentDungeonAssetPool = Game.Instance.GetDungeonAssetPool (fixDungeonName);
			}
		}
		
		public static string GetRandomTypeFromPopulation(Dictionary<string, int> population)
		{
			if (population.Count > 0) {
				// Range with integer arguments excludes the upper bound, so the index runs from 0
				// to Count-1. Keys are then walked to that position.
				int randomIndex = UnityEngine.Random.Range(0, population.Count);
				
				int count = 0;
				string type = string.Empty;
				foreach(string key in population.Keys) {
					
					if(count == randomIndex) {
						type = key;
						break;
					}
					count++;
				}
				return type;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns true whenever the chosen table exists, even if it is empty and nothing spawns.
		/// </summary>
		public bool CreateMonsterFromPopulation(DungeonFloor dungeonFloor, bool useOriginal)
		{
			Dictionary<string, int> pop = useOriginal ? Population : CurrentPopulation;
			if (pop != null) {
				if (pop.Count > 0) {
					string type = GetRandomTypeFromPopulation (pop);
					
					// With no quiz cards in the pool, the "Maki" bestiary is used whatever type
					// was drawn.
					bool noQuiz = MasterManager.Quiz.NumberOfCardsInPool() == 0;
					CharacterTemplate.List characters = noQuiz ? MasterPool.CharacterTemplatePool.GetBestiaryByType ("Maki") : MasterPool.CharacterTemplatePool.GetBestiaryByType (type);
					
					CharacterTemplate template = characters.GetRandomTemplate ();
					if (template._attr._type == "Maki") {
						if (!MasterManager.Quiz.IsPlayerReadyForNewQuestion ()) {
							if(!noQuiz) {
								template = MasterPool.CharacterTemplatePool.GetBestiaryByType ("Grey Maki") [0];
							}
						}
					}

					// A failed placement is retried once with half the free radius, e.g. 5 >> 1 =
					// 2.
					if(dungeonFloor.CreateCharacterInRandomRoom (template, PlayerFreeSpace) == null) {
						dungeonFloor.CreateCharacterInRandomRoom (template, PlayerFreeSpace>>1);
					}
					
					// Only draws from CurrentPopulation use up counts; a type that reaches zero
					// leaves the table, so it can no longer be drawn.
					if(!useOriginal) {
						pop [type]--;
						if(pop[type] <= 0) {
							pop.Remove(type);
						}
					}
					MasterAudio.PlaySound("MonsterAppear");
				}
				return true;
			}
			return false;
		}

		public static DungeonFloorSettings ReadFromDictionary(Dictionary<string,object> values) {
			DungeonFloorSettings dfs = new DungeonFloorSettings();
			
			foreach ( var key in values.Keys ) {
				
				// Keys are matched case-insensitively; both spellings of the chest monster key are
				// accepted, and unknown keys are ignored.
				switch (key.ToLower())
				{
				case "startpopulation":
					dfs.StartPopulation = Convert.ToInt32(values[key]);
					break;
				case "roundstonewmonster":
					dfs.RoundsToNewMonster = Convert.ToInt32(values[key]);
					break;
				case "numchests":
					dfs.NumChests = Convert.ToInt32(values[key]);
					break;
				case "nummonsterinchest":
				case "nummonstersinchest":
					dfs.NumMonstersInChest = Convert.ToInt32(values[key]);
					break;
				case "bosstypename":
					dfs.BossTypeName = Convert.ToString(values[key]);
					break;
				case "population":
					dfs.Population = ReadPopulation(Convert.ToString(values[key]));
					break;
				case "playerfreespace":
					dfs.PlayerFreeSpace = Convert.ToInt32(values[key]);
					break;
				case "dungeonassetname":
					dfs.DungeonAssetName = Convert.ToString(values[key]);
					break;
				default:
					break;
				}
			}
			return dfs;
		}
		
		/// <summary>
		/// Parses a comma-separated list of type:count pairs and adds up the counts of repeated
		/// types, e.g. "a:3,b:2,a:1" gives a = 4 and b = 2.
		/// </summary>
		static Dictionary<string, int> ReadPopulation(string values) {
			Dictionary<string, int> res = new Dictionary<string, int>();
			
			string[] popList = values.Split(',');
			foreach(string pop in popList) {
				string[] multiPop = pop.Split(':');
				string type = multiPop[0];
				
				if(!res.ContainsKey(type)) {
					res.Add (type, 0);
				}
				res[type] += Convert.ToInt32(multiPop[1]);
			}
			return res;
		}
	}
}
