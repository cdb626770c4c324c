/*
 * A quiz skill that requests the ShowAnswer effect, with no sound and a fixed ToString text. Only
 * the cost constructor sets the effect; the parameterless one leaves the enum default.
 */
using Model.Quiz;
using Gui.Quiz;

namespace Model.RPG.Characters.Skills
{
    public class QuestionSkillShowAnswer : QuestionSkill
    {
        public QuestionSkillShowAnswer() // ctor
        {
        }

        public QuestionSkillShowAnswer(int gpCost) : base(gpCost) // ctor
        {
            _quizSpecialEffect = GuiAbstractQuiz.EQuizSpecialEffects.ShowAnswer;
        }

        public override string AssetName
        {
            get
            {
                return "QSShowAnswer";
            }
        }

        public override string ToString()
        {
            return "show answer";
        }
    }
}
