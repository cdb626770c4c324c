/*
 * A zero-cost quiz skill that asks the quiz to apply the SwapAnswerButtons effect. Its Apply only
 * forwards to the base, so the base Geniuspoint and null-player rules hold, and no sound plays.
 */
using Model.Quiz;
using Gui.Quiz;

namespace Model.RPG.Characters.Skills
{
    public class QuestionSkillEnemySwapAnswerButtons : QuestionSkill
    {
        public QuestionSkillEnemySwapAnswerButtons() : base(0)
        {
            _quizSpecialEffect = GuiAbstractQuiz.EQuizSpecialEffects.SwapAnswerButtons;
        }

        #region ISkill implementation
        public override string AssetName
        {
            get
            {
                return "QSEnemySwapAnswerButtons";
            }
        }
        #endregion

        public override bool Apply(Player me, GameState.GameStateQuiz question)
        {
            return base.Apply( me, question);
        }
    }
}
