/*
 * Offers the row-of-fire dungeon skill, which fires along the N axis, at 3 Geniuspoints and 1
 * damage. Init sets the skill before SetParameters uses its asset name.
 */
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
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
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillRowOfFire(GP_COST, DAMAGE);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " + Localization.Get("skill.damage") + DAMAGE + "HP";
        }
    }
}
