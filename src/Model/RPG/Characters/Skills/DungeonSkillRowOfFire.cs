/*
 * A line-of-fire skill fixed to the N direction. The base Apply extends the line both ways along
 * that axis from the caster until the floor path ends, and damages the characters on it. This
 * class adds only the asset name and the upgrade preview.
 */
namespace Model.RPG.Characters.Skills
{
    public class DungeonSkillRowOfFire : DungeonSkillLineOfFire
    {
        public DungeonSkillRowOfFire()
            : base(0, 1, MathExtension.int2.DirectionName.N)
        {
        }
        
        public DungeonSkillRowOfFire(int gpCost, int damage)
            : base(gpCost, damage, MathExtension.int2.DirectionName.N)
        {
        }

        #region ISkill implementation
        public override string AssetName
        {
            get
            {
                return "DSRowOfFire";
            }
        }
        #endregion

        public override string UpgradeInfoString(bool upgrade)
        {
            var referenceSkill = this;

            // if we need the actual upgrade, change the clone
            if (upgrade)
            {
                // The copy takes the current damage through GetDamage, so the preview starts from
                // this skill's present level.
                referenceSkill = new DungeonSkillRowOfFire(_gpCost, GetDamage);
                referenceSkill._upgradeCount = _upgradeCount;
                referenceSkill.Upgrade();
            }
            return UpgradeInfoStringFormatter(upgrade, this, referenceSkill);
        }
    }
}
