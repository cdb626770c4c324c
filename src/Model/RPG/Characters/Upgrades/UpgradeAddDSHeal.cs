using Model.RPG.Characters.Skills;
using UnityEngine;
using Adapter;
using View.Dungeon;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the heal skill at three points, healing one hit point.
    /// </summary>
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
            _gpBaseCost = 3;
            _skill = new Model.RPG.Characters.Skills.DungeonSkillHeal(3, 1);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + 3 + "GP  " + Localization.Get("skill.heals") + 1 + "HP";
        }
    }
}
