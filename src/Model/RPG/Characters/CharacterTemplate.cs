using System.Collections.Generic;
using MathExtension;

namespace Model.RPG.Characters
{
	/// <summary>
	/// One entry of "players" or "bestiary": its values in _attr, shared by every character made
	/// from it.
	/// </summary>
	public class CharacterTemplate
	{
		public CharacterTemplateStats _attr;

		public CharacterTemplate(CharacterTemplateStats attr)
		{
			_attr = attr;
		}

		public static CharacterTemplate ReadFromJson(Dictionary<string, object> dictionary)
		{
			return new CharacterTemplate(CharacterTemplateStats.ReadFromJson(dictionary));
		}

		public override string ToString()
		{
			return "[CharacterTemplate:" + _attr._name + " (" + _attr._type + ")]";
		}

		public class List : System.Collections.Generic.List<CharacterTemplate>
		{
			public List() { }

			/// <summary>
			/// Null for an empty list.
			/// </summary>
			public CharacterTemplate GetRandomTemplate()
			{
				return Count > 0 ? this[UnityEngine.Random.Range(0, Count)] : null;
			}

			/// <summary>
			/// Draws from the given generator, so a floor rebuilt from its seed picks the same.
			/// </summary>
			public CharacterTemplate GetRandomTemplate(RandomExt rand)
			{
				return Count > 0 ? this[rand.Next(Count)] : null;
			}

			public override string ToString()
			{
				return Count + " (" + Capacity + ")";
			}
		}
	}
}
