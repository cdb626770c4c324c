namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the freeze skill at two points, two rounds and range fifteen.
    /// </summary>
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
            _gpBaseCost = 2;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillFreeze(2, 2, DISTANCE);
            SetParameters("combat");
            // Round count is labelled with the HP suffix in this text.
            _parameters = Localization.Get("skill.cost") + 2 + "GP  " 
                + Localization.Get("skill.rounds") + 2 + "HP" + Localization.Get("skill.range") + DISTANCE;
        }
    }
}
