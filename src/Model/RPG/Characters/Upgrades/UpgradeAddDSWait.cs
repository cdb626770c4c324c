/*
 * Offers the wait dungeon skill at 1 Geniuspoint. The skill has no other parameter, so the display
 * text shows only the cost.
 */
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSWait : UpgradeAddDSAbstract
    {
        private const int GP_COST = 1;

        public UpgradeAddDSWait()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillWait(GP_COST);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP";
        }
    }
}
