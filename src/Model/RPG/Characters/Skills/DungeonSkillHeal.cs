/*
 * Heal dungeon skill that adds _hpHealed hitpoints to the caster. The victim argument is ignored,
 * and a successful heal returns FollowCharacter.
 */
using Model.Dungeon;
using UnityEngine;

namespace Model.RPG.Characters.Skills
{
	public class DungeonSkillHeal : DungeonSkill, ISkillInt1
	{
		private int _hpHealed;

		public DungeonSkillHeal()
		{
			_hpHealed = 1;
		}

		public DungeonSkillHeal(int gpCost, int hpHealed)
		{
			_gpCost = gpCost;
			_hpHealed = hpHealed;
		}

		public override string AssetName
		{
			get { return "DSHeal"; }
		}

		public int GetInt1
		{
			get { return _hpHealed; }
		}

		public int SetInt1
		{
			set { _hpHealed = value; }
		}

		public override DungeonSkill.ApplyResult Apply(DungeonCharacter agentDC, DungeonCharacter unusedDC)
		{
			if(_gpCost > 0)
			{
				Player player = agentDC._character as Player;

				if(player.Geniuspoints.Current < _gpCost)
					return DungeonSkill.ApplyResult.Failed;

				// The heal is applied before any payment. Points are spent and the sound plays
				// only when Add returns a positive value; otherwise Failed is returned.
				int couldIncHealth = player.Hitpoints.Add(_hpHealed);
				if(couldIncHealth > 0)
				{
					player.Geniuspoints.Add(-_gpCost);
					MasterAudio.PlaySound("DungeonSkillHeal");
					return DungeonSkill.ApplyResult.FollowCharacter;
				}
				else
					return DungeonSkill.ApplyResult.Failed;
			}

			// A free heal always plays the sound and reports FollowCharacter, whatever Add
			// returns.
			MasterAudio.PlaySound("DungeonSkillHeal");
			agentDC._character.Hitpoints.Add(_hpHealed);
			return DungeonSkill.ApplyResult.FollowCharacter;
		}

		public override void Upgrade()
		{
			++_hpHealed;
			// Each upgrade heals one more point, and the cost rises on every second upgrade; for
			// example, a cost of 1 becomes 2 after the second upgrade.
			IncGPCostEveryTwo();
		}

		public override string InfoString()
		{
			return "+" + _hpHealed + " " + InfoFormat(_hpHealed);
		}

		public override string UpgradeInfoString(bool upgrade)
		{
			DungeonSkillHeal toUpgrade = this;
			if(upgrade)
			{
				toUpgrade = new DungeonSkillHeal(_gpCost, _hpHealed);
				toUpgrade._upgradeCount = _upgradeCount;
				toUpgrade.Upgrade();
			}

			return UpgradeInfoStringFormatter(upgrade, this, toUpgrade);
		}
	}
}
