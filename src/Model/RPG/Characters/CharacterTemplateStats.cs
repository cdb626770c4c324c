/*
 * Builds a template's stats from one JSON object. The base class reads its own values first, then
 * each lowercased key here sets a name, type, asset, AI, skill, ability or flag field. Every value
 * goes through Convert.ToString before it is matched or parsed.
 */
using MiniJSON;
using Model.Quiz;
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Skills;
using System;
using System.Collections.Generic;

namespace Model.RPG.Characters
{
	public class CharacterTemplateStats : CharacterStats
	{
		public string							_name;
		public string							_type;
		public string							_assetID;
		/// <summary>
		/// Stays true unless the JSON carries an "issolid" key.
		/// </summary>
		public bool								_isSolid = true;
		public bool								_isSummoned = false;
		public AbstractAttackAbility			_attackAbility;
		public string							_AI;
		public string							_attackAI;
		public string							_description;
		public List<AbstractSkill>				_quizSkills = new List<AbstractSkill>();
		public Tools.UniqueID					_uniqueID;

		public CharacterTemplateStats()
		{
		}

		internal static CharacterTemplateStats ReadFromJson(Dictionary<string, object> dictionary)
		{
			CharacterTemplateStats templateStats = new CharacterTemplateStats();
			templateStats.ReadFromJsonValues(dictionary);
			return templateStats;
		}

		protected override void ReadFromJsonValues(Dictionary<string, object> dictionary)
		{
			base.ReadFromJsonValues(dictionary);

			foreach(var kvp in dictionary)
			{
				string value = Convert.ToString(kvp.Value);
				switch(kvp.Key.ToLower())
				{
					case "name":
						_name = value;
						break;
					case "assetid":
						_assetID = value;
						break;
					case "description":
						_description= value;
						break;
					case "type":
						_type= value;
						break;
					// Adds the skill built by SkillFactory to _quizSkills rather than replacing
					// earlier ones.
					case "questionskill":
						AbstractSkill skill = SkillFactory.CreateSkill(value);
						_quizSkills.Add(skill);
						break;
					case "ability":
						_attackAbility = AbilityFactory.CreateAbility(value);
						break;
					case "summoned":
						// Only the exact text "yes" marks a template as summoned; "Yes" or "true"
						// leave it false.
						_isSummoned = value == "yes";
						break;
					case "ai":
						_AI = value;
						break;
					case "attack":
						_attackAI = value;
						break;
					case "issolid":
						// Accepts "true", "t" or "1"; any other text, including "True", makes the
						// template non-solid.
						_isSolid = value == "true" || value == "t" || value == "1";
						break;
					case "uniqueid":
						_uniqueID = new Tools.UniqueID(value);
						break;
				}
			}
		}
	}
}
