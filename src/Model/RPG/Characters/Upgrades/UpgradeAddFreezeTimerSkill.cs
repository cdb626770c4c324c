using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the freeze-timer quiz skill at four points.
    /// </summary>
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
            _gpBaseCost = 4;
            _skill = new Model.RPG.Characters.Skills.QuestionSkillFreezeTimer(4);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + 4 + "GP";
        }
    }
}
