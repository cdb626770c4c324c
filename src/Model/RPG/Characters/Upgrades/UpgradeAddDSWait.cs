using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the wait skill at one point.
    /// </summary>
    internal class UpgradeAddDSWait : UpgradeAddDSAbstract
    {
        private const int GP_COST = 1;

        public UpgradeAddDSWait()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = 1;
            // The wait skill can never be upgraded.
            _skill = new Model.RPG.Characters.Skills.DungeonSkillWait(1);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + 1 + "GP";
        }
    }
}
