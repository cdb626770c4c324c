using Model.RPG.Characters.Skills;

namespace Model.RPG.Characters.Upgrades
{
    /// <summary>
    /// Offers the fifty-fifty quiz skill at two points.
    /// </summary>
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
            _gpBaseCost = 2;
            _skill = new Model.RPG.Characters.Skills.QuestionSkillFiftyFifty(2);
            SetParameters("quiz");
            _parameters = Localization.Get("skill.cost") + 2 + "GP";
        }
    }
}
