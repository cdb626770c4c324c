/*
 * Offers a heal dungeon skill that costs 3 Geniuspoints and restores 1 hitpoint. Init assigns the
 * skill before SetParameters reads its asset name, then builds the cost and heal text.
 */
using Model.RPG.Characters.Skills;
using UnityEngine;
using Adapter;
using View.Dungeon;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSHeal : UpgradeAddDSAbstract
    {
        private const int GP_COST = 3;
        private const int HP_HEALED = 1;

        public UpgradeAddDSHeal()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillHeal(GP_COST, HP_HEALED);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP  " + Localization.Get("skill.heals") + HP_HEALED + "HP";
        }
    }
}
