/*
 * Column-of-fire dungeon skill: a line-of-fire skill fixed to the east direction, with its own
 * asset name and upgrade preview.
 */
using Model.Dungeon;
using Core;
using MathExtension;
using UnityEngine;
using View.VisualEffects;

namespace Model.RPG.Characters.Skills
{
	public class DungeonSkillColumnOfFire : DungeonSkillLineOfFire
	{
		public DungeonSkillColumnOfFire() : base(0, 1, int2.DirectionName.E)
		{
		}

		public DungeonSkillColumnOfFire(int gpCost, int damage) : base(gpCost, damage, int2.DirectionName.E)
		{
		}

		public override string AssetName
		{
			get { return "DSColumnOfFire"; }
		}

		public override string UpgradeInfoString(bool upgrade)
		{
			DungeonSkillColumnOfFire toUpgrade = this;
			if(upgrade)
			{
				// The preview upgrades a copy that takes the cost, damage and upgrade count, so
				// this skill is left unchanged.
				toUpgrade = new DungeonSkillColumnOfFire(_gpCost, GetDamage);
				toUpgrade._upgradeCount = _upgradeCount;
				toUpgrade.Upgrade();
			}

			return UpgradeInfoStringFormatter(upgrade, this, toUpgrade);
		}
	}
}
