/*
 * Poison effect that adds _damageValue to the character's hitpoints on each consume call and takes
 * one round off its countdown. It expires at zero or below.
 */
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Effects
{
	public class CharacterEffectPoison : CharacterEffect
	{
		public const string			Name = "poison";
		public int					_damageValue;
		public int					_roundCountdown;
		public Player				_playerIsPoisened;

		public CharacterEffectPoison()
		{

		}

		public override bool ConsumeEffectValueExpired(Character character)
		{
			character.Hitpoints.Add(_damageValue);
			_roundCountdown--;

			// When a poisoning player is set, its SetEnemyDead runs after the hitpoint change, so
			// that player can register the kill.
			if(_playerIsPoisened != null)
				_playerIsPoisened.SetEnemyDead(character);

			return _roundCountdown <= 0;
		}
	}
}
