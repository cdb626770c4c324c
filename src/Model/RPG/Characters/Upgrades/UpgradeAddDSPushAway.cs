/*
 * Offers the push-away dungeon skill at 2 Geniuspoints with a push range of one pass, which its
 * own upgrades can raise to three. The display text lists only the cost.
 */
using Model.RPG.Characters.Skills;
using UnityEngine;
using Adapter;
using View.Dungeon;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddDSPushAway : UpgradeAddDSAbstract
    {
        private const int GP_COST = 2;
        private const int PUSH_RANGE = 1;

        public UpgradeAddDSPushAway()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillPushAway(GP_COST, PUSH_RANGE);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP";
        }
    }
}
