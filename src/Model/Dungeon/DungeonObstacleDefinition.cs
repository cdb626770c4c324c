/*
 * Stores obstacle templates read from JSON and, for a given room origin, spawns each template's
 * characters at randomly chosen offsets as floor obstacles. Each offset has a matching AI suffix
 * at the same index. GenerateObstacles builds an AI for each character and hands it to the current
 * DungeonFloor through AddObstacle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MathExtension;
using Model.RPG.Characters;

namespace Model.Dungeon
{
	public class DungeonObstacleDefinition
	{
		private class DungeonObstacleTemplate {
			public string _beastType;		// the chars/beasts
			public int _use;					// how many of those to use
			public List<int2> _positions = new List<int2>();	// possible positions - will randomly pick _use many
			/// <summary>
			/// Kept index-aligned with _positions, so the suffix for a cell is found by the same
			/// index.
			/// </summary>
			public List<string> _aiextension = new List<string>();		// appended to the MovementAI's AI id
		}

		private List<DungeonObstacleTemplate> _obstacleDefinitions = new List<DungeonObstacleTemplate>();

		public DungeonObstacleDefinition()
		{
		}
		
		public void GenerateObstacles (int2 roomPosition, RandomExt rand)
		{
			DungeonFloor dungeonfloor = Core.Game.Instance.GetFloorAdapter._dungeonFloor;
			foreach (DungeonObstacleTemplate ot in _obstacleDefinitions) {
				// A random permutation of the offset indices picks distinct cells. For example,
				// with 5 offsets and _use 2, the first two permuted indices are used; _use above
				// the count is capped by perm.Count.
				var perm = MathTools.CreateRandomPermutation (ot._positions.Count, rand);
				for (int i = 0; i < ot._use && i < perm.Count; ++i) {
					int positionIndex = perm [i];
					int2 position = roomPosition + ot._positions [positionIndex];
					var bestiaryRef = MasterPool.CharacterTemplatePool.GetBestiaryByType (ot._beastType);
					RPG.Characters.Character character = new RPG.Characters.Character (bestiaryRef.GetRandomTemplate (rand));
					DungeonCharacter newOne = new DungeonCharacter (character, position);
					if (newOne != null) {
						// The template's movement AI id gets the suffix for this offset appended;
						// an empty suffix keeps the plain id.
						string aiExtended = newOne._character._internalTemplate._attr._AI +  ot._aiextension[positionIndex];
						string aiAttackId = newOne._character._internalTemplate._attr._attackAI;
						AI.DungeonAIFactory.CreateAIBehaviour(newOne, aiExtended, aiAttackId);
						// Only solid occupants are in the floor's position index, so a non-solid
						// character already in the cell does not block the obstacle.
						if (!dungeonfloor.HasCharacterAtPosition (newOne._position)) {
							dungeonfloor.AddObstacle (newOne);
						}
					}
					else {
						Common.QRDebug.ScreenMessageQueue.LogMessage("GenerateObstacles, no character was generated at "+position);
					}
				}
			}
		}
		
		/// <summary>
		/// Each entry needs "typename", "use" and a "positions" list of objects with "pos" and an
		/// optional "aix"; a missing "aix" becomes an empty suffix.
		/// </summary>
		public void ReadFromJsonDictionary(List<object> obstacles) {
			foreach (Dictionary<string, object> obst in obstacles) {
				DungeonObstacleTemplate ot = new DungeonObstacleTemplate ();
				ot._beastType = Convert.ToString(obst["typename"]);
				ot._use = Convert.ToInt32(obst["use"]);
				List<object> list = (List<object>)obst["positions"];
				foreach (Dictionary<string, object> positionAI in list) {
					var pos = Tools.Convert.ToInt2 (positionAI ["pos"]);
					string aix = string.Empty;
					if (positionAI.ContainsKey ("aix")) {
						aix = Convert.ToString (positionAI ["aix"]);
					}
					ot._positions.Add (pos);
					ot._aiextension.Add (aix);
				}
				_obstacleDefinitions.Add (ot);
			}
		}

	}
}
