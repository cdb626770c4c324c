/*
 * Offers the full-time quiz skill, which resets the quiz timer, at 3 Geniuspoints with a cost-only
 * display text.
 */
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddFullTimeSkill : UpgradeAddQSAbstract
    {
        private const int GP_COST = 3;

        public UpgradeAddFullTimeSkill()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new QuestionSkillFullTime(GP_COST);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP";
        }
    }
}
