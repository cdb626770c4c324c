/*
 * Offers a fire-rain dungeon skill at 1 Geniuspoint with 1 damage and range 4. Init builds the
 * skill first, then its texts.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSFireRain : UpgradeAddDSAbstract
    {
        private const int GP_COST = 1;
        private const int DAMAGE = 1;
        private const int DISTANCE = 4;
        private const int MONSTERS_HIT = 0;

        public UpgradeAddDSFireRain()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            // MONSTERS_HIT goes in as the skill's fourth argument and is left out of the display
            // text.
            _skill = new Model.RPG.Characters.Skills.DungeonSkillFireRain(GP_COST, DAMAGE, DISTANCE, MONSTERS_HIT);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " 
                + Localization.Get("skill.damage") + DAMAGE + "HP" + Localization.Get("skill.range") + DISTANCE;
        }
    }
}
