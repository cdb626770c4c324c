/*
 * Offers the freeze-timer quiz skill at 4 Geniuspoints, using the quiz texts. The question-skill
 * base lets a player hold at most four such skills.
 */
using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    internal class UpgradeAddFreezeTimerSkill : UpgradeAddQSAbstract
    {
        private const int GP_COST = 4;

        public UpgradeAddFreezeTimerSkill()
            : base()
        {
            /* NOP */
        }

        public override void Init()
        {
            _gpBaseCost = GP_COST;
            _skill = new Model.RPG.Characters.Skills.QuestionSkillFreezeTimer(GP_COST);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + GP_COST + "GP";
        }
    }
}
