/*
 * Offers the show-answer quiz skill at 5 Geniuspoints. It is built with the cost constructor, so
 * the ShowAnswer effect is set.
 */
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddQSShowAnswerSkill : UpgradeAddQSAbstract
    {
        private const int GP_COST = 5;

        public UpgradeAddQSShowAnswerSkill()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.QuestionSkillShowAnswer(GP_COST);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP";
        }
    }
}
