/*
 * Freeze dungeon skill that, for its genius-point cost, puts a CharacterEffectFreeze of
 * _roundsFrozen rounds on one victim within range. Unlike the default, it may target stunned
 * enemies. Each upgrade adds a frozen round, and every second one raises the cost.
 */
using Model.Dungeon;
using Model.RPG.Characters.Effects;
using UnityEngine;

namespace Model.RPG.Characters.Skills
{
	public class DungeonSkillFreeze : DungeonSkill, ISkillInt1
	{
		public int _roundsFrozen;
		private int _distance;
		
		public DungeonSkillFreeze()
		{
			_roundsFrozen = 1;
			_distance = 15;
		}

		public DungeonSkillFreeze(int gpCost, int roundsFrozen, int distance)
		{
			_gpCost = gpCost;
			_roundsFrozen = roundsFrozen;
			_distance = distance;
		}

		public override string AssetName
		{
			get { return "DSFreeze"; }
		}

		public int GetInt1
		{
			get { return _roundsFrozen; }
		}

		public int SetInt1
		{
			set { _roundsFrozen = value; }
		}

		public override int GetDistance
		{
			get { return _distance; }
		}

		public override bool IgnoreStunnedEnemies
		{
			get { return false; }
		}

		public override DungeonSkill.ApplyResult Apply(Dungeon.DungeonCharacter agentDC, Dungeon.DungeonCharacter victimDC)
		{
			if(_gpCost > 0)
			{
				Player player = (Player)agentDC._character;
				if(player.Geniuspoints.Current < _gpCost)
					return DungeonSkill.ApplyResult.Failed;

				// Nothing is charged without a victim, but a victim out of range still costs the
				// points.
				if(victimDC != null)
					player.Geniuspoints.Add(-_gpCost);
			}

			if(victimDC != null)
			{
				Character attacker = agentDC._character;
				Character target = victimDC._character;
				MathExtension.int2 diff = agentDC._position - victimDC._position;
				int squaredLength = diff.SquareLength;

				// The squared-distance check is strict: at the default distance 15, a victim
				// exactly 15 tiles away in a straight line is out of range.
				if(squaredLength < _distance * _distance)
				{
					CharacterEffectFreeze freeze = new CharacterEffectFreeze();
					freeze._roundCountdown = _roundsFrozen;
					// An existing freeze on the victim is replaced rather than extended, so the
					// countdown restarts at _roundsFrozen.
					victimDC._character._effects.AddSpecialEffectValue(CharacterEffectFreeze.Name, freeze);

					// Runs the same death check as a damaging skill, even though freezing deals no
					// damage.
					attacker.SetEnemyDead(target);

					MasterAudio.PlaySound("DungeonSkillFreeze");
					return DungeonSkill.ApplyResult.HitMonster;
				}
				else
					return DungeonSkill.ApplyResult.MissedMonster;
			}

			return DungeonSkill.ApplyResult.Failed;
		}

		public override void Upgrade()
		{
			++_roundsFrozen;
			IncGPCostEveryTwo();
		}

		public override string InfoString()
		{
			// The text shows the number of rounds, then the localized variant chosen by that
			// number.
			return _roundsFrozen + " " + InfoFormat(_roundsFrozen);
		}

		public override string UpgradeInfoString(bool upgrade)
		{
			DungeonSkillFreeze toUpgrade = this;
			if(upgrade)
			{
				toUpgrade = new DungeonSkillFreeze(_gpCost, _roundsFrozen, _distance);
				toUpgrade._upgradeCount = _upgradeCount;
				toUpgrade.Upgrade();
			}

			return UpgradeInfoStringFormatter(upgrade, this, toUpgrade);
		}
	}
}
