/*
 * Offers the ring-of-fire dungeon skill at 3 Geniuspoints with 1 damage over a range of 1, which
 * covers the eight tiles around the caster.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSRingOfFire : UpgradeAddDSAbstract
    {
        private const int GP_COST = 3;
        private const int DAMAGE = 1;
        private const int DISTANCE = 1;

        public UpgradeAddDSRingOfFire()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillRingOfFire(GP_COST, DAMAGE, DISTANCE);
            SetParameters("combat");
            // The text lists cost, damage and range, each part separated by two spaces.
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " 
                + Localization.Get("skill.damage") + DAMAGE + "HP  " + Localization.Get("skill.range") + DISTANCE;
        }
    }
}
