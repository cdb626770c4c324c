using Model.RPG.Characters.Effects;

namespace Model.Dungeon.AI
{
	/// <summary>
	/// A monster that sleeps (a long "freeze", so it skips its rounds) until it is hurt or its aim
	/// stands next to it; awake, it moves as DungeonBaseAI. While asleep a freeze that ran out is
	/// laid on again.
	/// </summary>
	public class DungeonSleepAI : DungeonBaseAI
	{
		/// <summary>Rounds of one sleep; fits the 16 bits a save keeps.</summary>
		public const int SleepRounds = 9999;

		private bool _isAwake;

		public bool IsAwake
		{
			get { return _isAwake; }
			set { _isAwake = value; }
		}

		public void FallAsleep(DungeonCharacter me)
		{
			_isAwake = false;
			CharacterEffectFreeze sleep = new CharacterEffectFreeze();
			sleep._roundCountdown = SleepRounds;
			me._character._effects.AddSpecialEffectValue(CharacterEffectFreeze.Name, sleep);
		}

		public override void PrepareStep(DungeonCharacter me)
		{
			if(_isAwake)
				return;

			bool hurt = me._character.Hitpoints.Current < me._character.Hitpoints.Max;
			bool disturbed = _aim != null && _aim._alive && me.IsOnNeighbourFieldTo(_aim);
			if(hurt || disturbed)
			{
				_isAwake = true;
				me._character._effects.RemoveEffect(CharacterEffectFreeze.Name);
			}
			else if(!me._character.HasStunningEffect())
			{
				FallAsleep(me);
			}
		}

		public override bool Apply(DungeonCharacter me, DungeonFloor floor)
		{
			return _isAwake && base.Apply(me, floor);
		}
	}
}
