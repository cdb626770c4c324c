/*
 * Offers a firebolt dungeon skill that costs 4 Geniuspoints and deals 3 damage with range 15. The
 * skill must exist before SetParameters reads its asset name.
 */
using UnityEngine;
using Adapter;
using View.Dungeon;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSFirebolt : UpgradeAddDSAbstract
    {
        private const int GP_COST = 4;
        private const int DAMAGE = 3;
        private const int DISTANCE = 15;

        public UpgradeAddDSFirebolt()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new DungeonSkillFirebolt(GP_COST, DAMAGE, DISTANCE);
            SetParameters("combat");
            // Yields the cost, the damage in HP, then the range 15, all in one string.
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " 
                + Localization.Get("skill.damage") + DAMAGE + "HP" + Localization.Get("skill.range") + DISTANCE;
        }
    }
}
