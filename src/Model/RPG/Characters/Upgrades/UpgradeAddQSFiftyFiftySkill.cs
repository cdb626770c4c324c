/*
 * Offers the fifty-fifty quiz skill at 2 Geniuspoints. The cost constructor is used, so the skill
 * gets its ShowFiftyFifty effect.
 */
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddQSFiftyFiftySkill : UpgradeAddQSAbstract
    {
        private const int GP_COST = 2;

        public UpgradeAddQSFiftyFiftySkill()
            : base()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.QuestionSkillFiftyFifty(GP_COST);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP";
        }
    }
}
