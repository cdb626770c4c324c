/*
 * Freeze effect that counts down rounds. Each consume call takes one round off, so a countdown of
 * 2 expires on the second call.
 */
using UnityEngine;

namespace Model.RPG.Characters.Effects
{
	public class CharacterEffectFreeze : CharacterEffect
	{
		public const string			Name = "freeze";
		public int					_roundCountdown;

		public CharacterEffectFreeze()
		{

		}

		public override bool ConsumeEffectValueExpired(Character character)
		{
			_roundCountdown--;
			return _roundCountdown <= 0;
		}
	}
}
