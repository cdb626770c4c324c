using Model.RPG.Characters;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the row-of-fire skill at three points and one damage.
    /// </summary>
    internal class UpgradeAddDSRowOfFire : UpgradeAddDSAbstract
    {
        private const int GP_COST = 3;
        private const int DAMAGE = 1;

        public UpgradeAddDSRowOfFire()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = 3;
            // Cost and damage match the parameter text.
            _skill = new Model.RPG.Characters.Skills.DungeonSkillRowOfFire(3, 1);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + 3 + "GP  " + Localization.Get("skill.damage") + 1 + "HP";
        }
    }
}
