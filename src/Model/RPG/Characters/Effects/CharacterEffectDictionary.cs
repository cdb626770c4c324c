/*
 * Holds a character's effects by name, either as plain int values or as CharacterEffect objects.
 * Callers can add, read, consume and remove them. Adding under an existing name replaces the old
 * value.
 */
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Skills;
using System.Collections.Generic;

namespace Model.RPG.Characters.Effects
{
	public class CharacterEffectDictionary
	{
		protected Dictionary<string, object> _effectvalues = new Dictionary<string, object>();

		public CharacterEffectDictionary()
		{
		}

		public bool HasEffect(string name)
		{
			return _effectvalues.ContainsKey(name);
		}

		public object GetEffect(string name)
		{
			// The dictionary indexer throws when the name is absent, so check HasEffect first.
			return _effectvalues[name];
		}

		public void AddEffectIntValue(string name, int value)
		{
			AddEffectValueInternal(name, value);
		}

		public void RemoveEffect(string name)
		{
			if(_effectvalues.ContainsKey(name))
				_effectvalues.Remove(name);
		}

		public int ConsumeEffectIntValue(string name)
		{
			// Reads the value and resets it to 0 while keeping the key, so HasEffect stays true
			// afterwards. The stored value must be a boxed int, or the cast throws.
			int value = (int)_effectvalues[name];
			_effectvalues[name] = 0;
			return value;
		}

		public void AddSpecialEffectValue(string name, object value)
		{
			AddEffectValueInternal(name, value);
		}

		public bool ConsumeSpecialEffectValue(string name, Character character)
		{
			// The effect updates itself on each call and is removed only once it reports that it
			// has expired.
			CharacterEffect effect = (CharacterEffect)_effectvalues[name];
			if(effect.ConsumeEffectValueExpired(character))
			{
				_effectvalues.Remove(name);
				return true;
			}

			return false;
		}

		protected void AddEffectValueInternal(string name, object value)
		{
			if(_effectvalues.ContainsKey(name) == false)
				_effectvalues.Add(name, value);
			else
				_effectvalues[name] = value;
		}
	}
}
