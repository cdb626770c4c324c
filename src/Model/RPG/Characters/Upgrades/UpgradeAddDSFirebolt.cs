using UnityEngine;
using Adapter;
using View.Dungeon;
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the firebolt skill at four points, three damage and range fifteen.
    /// </summary>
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
            _gpBaseCost = 4;
            // Range comes from DISTANCE while cost and damage are literal numbers.
            _skill = new DungeonSkillFirebolt(4, 3, DISTANCE);
            SetParameters("combat");
            _parameters = Localization.Get("skill.cost") + 4 + "GP  " 
                + Localization.Get("skill.damage") + 3 + "HP" + Localization.Get("skill.range") + DISTANCE;
        }
    }
}
