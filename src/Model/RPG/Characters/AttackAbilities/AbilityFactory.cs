using System.Collections.Generic;

namespace Model.RPG.Characters.AttackAbilities
{
	/// <summary>
	/// Makes abilities from a template's "ability" text, "command argument:value" (see
	/// Tools.Convert.CommandArgumentsValues). Abilities naming other templates are finished once
	/// all templates are loaded: ResetFactory, load, FinishFactory.
	/// </summary>
	public static class AbilityFactory
	{
		private static List<AbstractAttackAbility> _created = new List<AbstractAttackAbility>();

		public static void ResetFactory()
		{
			_created.Clear();
		}

		/// <summary>
		/// Null for an empty or unknown command.
		/// </summary>
		public static AbstractAttackAbility CreateAbility(string description)
		{
			if(string.IsNullOrEmpty(description))
				return null;

			string command, argument, value;
			Tools.Convert.CommandArgumentsValues(description.Trim(), out command, out argument, out value);

			AbstractAttackAbility ability = null;
			switch(command.ToLower())
			{
				case "summon":
					int chance = string.IsNullOrEmpty(value) ? 100 : System.Convert.ToInt32(value);
					ability = new SummonAbility(argument, chance);
					break;
				default:
					UnityEngine.Debug.LogWarning("unknown ability: " + description);
					break;
			}

			if(ability != null)
				_created.Add(ability);
			return ability;
		}

		public static void FinishFactory()
		{
			foreach(AbstractAttackAbility ability in _created)
				ability.Finish();
		}
	}
}
