using Model.RPG.Characters.Skills;
using UnityEngine;
using Adapter;
using View.Dungeon;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the push-away skill at two points with a range of one round.
    /// </summary>
    internal class UpgradeAddDSPushAway : UpgradeAddDSAbstract
    {
        private const int GP_COST = 2;
        private const int NUMBER = 1;

        public UpgradeAddDSPushAway()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = 2;
            // Range one; the skill's own limit allows upgrades to three.
            _skill = new Model.RPG.Characters.Skills.DungeonSkillPushAway(2, 1);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + 2 + "GP";
        }
    }
}
