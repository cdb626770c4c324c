/*
 * Loads character templates from JSON text assets into two lists, one for players and one for the
 * bestiary, and filters the bestiary for callers. LoadPlayers and LoadMonsters each clear their
 * list, read a Resources text asset and pass its text to ReadCharacterValuesJson. That method
 * appends every parsed template and then hands the whole list to GameData.TemplatePoolData. The
 * getters return the live lists, so changes made through them show up here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using MiniJSON;

using Model.Quiz;
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters
{
	public class CharacterTemplatePool
	{
		private CharacterTemplate.List _bestiary = new CharacterTemplate.List();
		private CharacterTemplate.List _players = new CharacterTemplate.List();

		public CharacterTemplatePool()
		{
		}

		public CharacterTemplate.List GetBestiary
		{
			get { return _bestiary; }
		}

		public CharacterTemplate.List GetPlayerList
		{
			get { return _players; }
		}

		/// <summary>
		/// Returns a new list of the templates that are not summoned and whose floor is at or below
		/// the given one; for floor 3, templates of floors 1, 2 and 3 qualify.
		/// </summary>
		public CharacterTemplate.List GetBestiaryWithMinFloor(int floor)
		{
			CharacterTemplate.List list = new CharacterTemplate.List();

			foreach(CharacterTemplate template in _bestiary)
			{
				if(!template._attr._isSummoned && template._attr._floor <= floor)
					list.Add(template);
			}

			return list;
		}

		public CharacterTemplate.List GetBestiaryByType(string type)
		{
			CharacterTemplate.List list = new CharacterTemplate.List();

			foreach(CharacterTemplate template in _bestiary)
			{
				if(template._attr._type == type)
					list.Add(template);
			}

			return list;
		}

		public void LoadPlayers()
		{
			_players.Clear();

			string asset = "players";
			TextAsset textAsset = Resources.Load(asset) as TextAsset;
			ReadCharacterValuesJson(ref _players, textAsset.text);
		}

		public void LoadMonsters()
		{
			_bestiary.Clear();

			string text = string.Empty;
			
			if(string.IsNullOrEmpty(text))
			{
				string asset = "bestiary";
				TextAsset textAsset = Resources.Load(asset) as TextAsset;
				if(textAsset != null)
					text = textAsset.text;
			}

			ReadCharacterValuesJson(ref _bestiary, text);
		}

		private void ReadCharacterValuesJson(ref CharacterTemplate.List characters, string text)
		{
			Dictionary<string, object> dictionary = Json.Deserialize(text) as Dictionary<string, object>;
			foreach(var kvp in dictionary)
			{
				// Top-level keys are matched without regard to case. Either "players" or "beasts"
				// is read into whichever list was passed in, and any other key is ignored.
				string key = kvp.Key.ToLower();

				switch(key)
				{
					case "players":
					case "beasts":
						List<object> list = (List<object>)kvp.Value;
						// Each array entry must be a JSON object; the query casts every entry to a
						// dictionary, and that cast throws when a non-object entry is enumerated.
						var templates = from Dictionary<string, object> m in list select CharacterTemplate.ReadFromJson(m);

						foreach(var item in templates)
							characters.Add(item);
						break;
				}
			}

			GameData.TemplatePoolData.AddCharacterRange(characters);
		}
	}
}
