/*
 * A quiz skill that requests the ResetTimer effect and plays its own sound when applied. Only the
 * cost constructor sets the effect; the parameterless one leaves the enum default.
 */
using Model.Quiz;
using Gui.Quiz;

namespace Model.RPG.Characters.Skills
{
    using Model;
    public class QuestionSkillFullTime : QuestionSkill
    {
        public QuestionSkillFullTime() // ctor
        {
        }

        public QuestionSkillFullTime(int gpCost) : base(gpCost) // ctor
        {
            _quizSpecialEffect = GuiAbstractQuiz.EQuizSpecialEffects.ResetTimer;
        }

        public override string AssetName
        {
            get
            {
                return "QSResetTimer";
            }
        }

        public override string SoundId
        {
            get
            {
                return "SkillFullTime";
            }
        }
    }
}
