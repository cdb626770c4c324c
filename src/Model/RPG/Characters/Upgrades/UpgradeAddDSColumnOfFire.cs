/*
 * Offers a column-of-fire dungeon skill that costs 3 Geniuspoints and deals 1 damage.
 */
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSColumnOfFire : UpgradeAddDSAbstract
    {
        private const int GP_COST = 3;
        private const int DAMAGE = 1;

        public UpgradeAddDSColumnOfFire() : base()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new DungeonSkillColumnOfFire(GP_COST, DAMAGE);
            // Runs after the skill is assigned, because SetParameters reads its asset name.
            SetParameters("combat");
            // Display text: the localized cost label, 3GP, two spaces, the damage label, then 1HP.
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " + Localization.Get("skill.damage") + DAMAGE + "HP";
        }
    }
}
