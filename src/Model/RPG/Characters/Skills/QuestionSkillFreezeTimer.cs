/*
 * A quiz skill that requests the PauseTimer effect for its cost. It names no sound, so none plays,
 * and the parameterless constructor leaves the effect unset.
 */
using Model.Quiz;
using Gui.Quiz;

namespace Model.RPG.Characters.Skills
{
    using Model;
    public class QuestionSkillFreezeTimer : QuestionSkill
    {
        public QuestionSkillFreezeTimer() // ctor
        {
        }

        public QuestionSkillFreezeTimer(int gpCost) : base(gpCost) // ctor
        {
            _quizSpecialEffect = GuiAbstractQuiz.EQuizSpecialEffects.PauseTimer;
        }

        public override string AssetName
        {
            get
            {
                return "QSFreezeTimer";
            }
        }
    }
}
