/*
 * Base for effects kept in a CharacterEffectDictionary; each consume call reports whether the
 * effect has expired.
 */
using Model.RPG.Characters.AttackAbilities;

namespace Model.RPG.Characters.Effects
{
	public abstract class CharacterEffect
	{
		public abstract bool ConsumeEffectValueExpired(Character character);
	}
}
