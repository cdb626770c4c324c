using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the full-time quiz skill at three points.
    /// </summary>
    internal class UpgradeAddFullTimeSkill : UpgradeAddQSAbstract
    {
        private const int GP_COST = 3;

        public UpgradeAddFullTimeSkill()
        {
            /* NOP */
        }

        public override void Init()
        {
            // Cost and the parameter text both use three.
            _gpBaseCost = 3;
            _skill = new QuestionSkillFullTime(3);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + 3 + "GP";
        }
    }
}
