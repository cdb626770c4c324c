/*
 * A quiz skill that requests the ShowFiftyFifty effect and plays its own sound on use. Only the
 * cost constructor sets the effect; the parameterless one leaves it at the enum default.
 */
using Model.Quiz;
using Gui.Quiz;

namespace Model.RPG.Characters.Skills
{
    public class QuestionSkillFiftyFifty : QuestionSkill
    {
        public QuestionSkillFiftyFifty() // ctor
        {
        }

        public QuestionSkillFiftyFifty(int gpCost) : base(gpCost) // ctor
        {
            _quizSpecialEffect = GuiAbstractQuiz.EQuizSpecialEffects.ShowFiftyFifty;
        }

        public override string AssetName
        {
            get
            {
                return "QSFiftyFifty";
            }
        }

        public override string SoundId
        {
            get
            {
                return "SkillFiftyFifty";
            }
        }
    }
}
