namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the fire-rain skill at one point, one damage and range four.
    /// </summary>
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
            _gpBaseCost = 1;
            // The fourth argument is passed as zero.
            _skill = new Model.RPG.Characters.Skills.DungeonSkillFireRain(1, 1, 4, 0);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + 1 + "GP  " 
                + Localization.Get("skill.damage") + 1 + "HP" + Localization.Get("skill.range") + 4;
        }
    }
}
