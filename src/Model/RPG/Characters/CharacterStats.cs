using System.Collections.Generic;
using System.Globalization;
using MathExtension;
using Model.RPG.Characters.Values;

namespace Model.RPG.Characters
{
	/// <summary>
	/// The values a character starts with and a save keeps: hitpoints, damage, experience, level,
	/// speed (action points per round), the first floor a monster appears on and how many new
	/// quiz cards it brings into a fight. Read from a template's JSON, whose keys match without
	/// regard to case.
	/// </summary>
	public class CharacterStats
	{
		public ValueClampMax					_hitpoints = new ValueClampMax(1, 1);
		public Damage							_damage = new Damage();
		public Experience						_experience = new Experience();
		public int								_level = 1;
		public float							_speed = 1f;
		public int								_floor = 1;
		public int								_addQuestions;

		public CharacterStats()
		{
		}

		/// <summary>
		/// A copy of the template's values, so a save can change them without touching the
		/// template.
		/// </summary>
		public static CharacterStats CreateFrom(CharacterTemplateStats template)
		{
			CharacterStats stats = new CharacterStats();
			stats.CopyFrom(template);
			return stats;
		}

		public void CopyFrom(CharacterStats other)
		{
			_hitpoints.SetValue(other._hitpoints.Current, other._hitpoints.Max);
			_damage.CopyFrom(other._damage);
			_experience.CopyFrom(other._experience);
			_level			= other._level;
			_speed			= other._speed;
			_floor			= other._floor;
			_addQuestions	= other._addQuestions;
		}

		/// <summary>
		/// "hitpoints" starts full; "damage" is {"normal","critical"}, "experience" is
		/// {"current","delta","max"}. Unknown keys are left to the subclass.
		/// </summary>
		protected virtual void ReadFromJsonValues(Dictionary<string, object> dictionary)
		{
			foreach(var kvp in dictionary)
			{
				switch(kvp.Key.ToLower())
				{
					case "hitpoints":
						_hitpoints = Tools.Convert.ToHitpoints(kvp.Value);
						break;
					case "damage":
						_damage = Damage.ReadFromJson((Dictionary<string, object>)kvp.Value);
						break;
					case "experience":
						_experience = Experience.ReadFromJson((Dictionary<string, object>)kvp.Value);
						break;
					case "level":
						_level = System.Convert.ToInt32(kvp.Value, CultureInfo.InvariantCulture);
						break;
					case "speed":
						_speed = System.Convert.ToSingle(kvp.Value, CultureInfo.InvariantCulture);
						break;
					case "floor":
						_floor = System.Convert.ToInt32(kvp.Value, CultureInfo.InvariantCulture);
						break;
					case "addquestions":
						_addQuestions = System.Convert.ToInt32(kvp.Value, CultureInfo.InvariantCulture);
						break;
				}
			}
		}
	}
}
