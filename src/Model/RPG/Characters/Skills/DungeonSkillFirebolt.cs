/*
 * Firebolt dungeon skill that pays genius points and deals fixed damage to one victim within
 * range, then lets the caster claim the kill. Each upgrade adds one damage, and every second
 * upgrade raises the cost.
 */
using Model.Dungeon;
using UnityEngine;

namespace Model.RPG.Characters.Skills
{
	public class DungeonSkillFirebolt : DungeonSkill, ISkillInt1
	{
		private int _damage;
		private int _distance;
		
		public DungeonSkillFirebolt()
		{
			_damage = 1;
			_distance = 15;
		}

		public DungeonSkillFirebolt(int gpCost, int damage, int distance)
		{
			_gpCost = gpCost;
			_damage = damage;
			_distance = distance;
		}

		public override string AssetName
		{
			get { return "DSFire"; }
		}

		public int GetInt1
		{
			get { return _damage; }
		}

		public int SetInt1
		{
			set { _damage = value; }
		}

		public override int GetDistance
		{
			get { return _distance; }
		}

		public override DungeonSkill.ApplyResult Apply(Dungeon.DungeonCharacter agentDC, Dungeon.DungeonCharacter victimDC)
		{
			if(_gpCost > 0)
			{
				Player player = (Player)agentDC._character;
				if(player.Geniuspoints.Current < _gpCost)
					return DungeonSkill.ApplyResult.Failed;
				
				// Points are spent only when there is a victim; with none, Failed is returned at
				// no cost. A victim out of range still costs the points.
				if(victimDC != null)
					player.Geniuspoints.Add(-_gpCost);
			}

			if(victimDC != null)
			{
				Character attacker = agentDC._character;
				Character target = victimDC._character;
				MathExtension.int2 diff = agentDC._position - victimDC._position;
				int squaredLength = diff.SquareLength;

				// The range check uses squared lengths with a strict bound. At distance 15, an
				// offset of (9, 12) gives 225, which is not below 225, so the bolt misses.
				if(squaredLength < _distance * _distance)
				{
					target.Hitpoints.Add(-_damage);
					// After the damage, SetEnemyDead decides whether the target died; for a Player
					// caster it also awards experience and score.
					attacker.SetEnemyDead(target);

					Core.Game.Instance._gameCamera.ShakeCamera();

					MasterAudio.PlaySound("MagicShot");
					return DungeonSkill.ApplyResult.HitMonster;
				}
				else
					return DungeonSkill.ApplyResult.MissedMonster;
			}

			return DungeonSkill.ApplyResult.Failed;
		}

		public override void Upgrade()
		{
			_damage++;
			IncGPCostEveryTwo();
		}

		public override string InfoString()
		{
			return "-" + _damage + " " + InfoFormat(_damage);
		}

		public override string UpgradeInfoString(bool upgrade)
		{
			DungeonSkillFirebolt toUpgrade = this;
			if(upgrade)
			{
				// The preview upgrades a copy, leaving this skill unchanged.
				toUpgrade = new DungeonSkillFirebolt(_gpCost, _damage, _distance);
				toUpgrade._upgradeCount = _upgradeCount;
				toUpgrade.Upgrade();
			}

			return UpgradeInfoStringFormatter(upgrade, this, toUpgrade);
		}
	}
}
