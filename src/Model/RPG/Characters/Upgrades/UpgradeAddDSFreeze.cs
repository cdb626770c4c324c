/*
 * Offers a freeze dungeon skill that costs 2 Geniuspoints and freezes for 2 rounds within range
 * 15.
 */
namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSFreeze : UpgradeAddDSAbstract
    {
        private const int GP_COST = 2;
        private const int ROUND_FROZEN = 2;
        private const int DISTANCE = 15;

        public UpgradeAddDSFreeze()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillFreeze(GP_COST, ROUND_FROZEN, DISTANCE);
            SetParameters("combat");
            // The rounds value is printed with an HP suffix and is followed directly by the range
            // text.
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " 
                + Localization.Get("skill.rounds") + ROUND_FROZEN + "HP" + Localization.Get("skill.range") + DISTANCE;
        }
    }
}
