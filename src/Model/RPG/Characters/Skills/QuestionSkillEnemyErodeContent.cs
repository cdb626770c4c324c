/*
 * A zero-cost quiz skill that asks the quiz to apply the ErodeContent effect. Its Apply only
 * forwards to the base, so the usual Geniuspoint and null-player rules hold, and no sound plays.
 */
using Gui.Quiz;
using Model.Quiz;

namespace Model.RPG.Characters.Skills
{
    public class QuestionSkillEnemyErodeContent : QuestionSkill
    {
        public QuestionSkillEnemyErodeContent() : base(0)
        {
            _quizSpecialEffect = GuiAbstractQuiz.EQuizSpecialEffects.ErodeContent;
        }

        #region ISkill implementation
        public override string AssetName
        {
            get
            {
                return "QSEnemyErodeContent";
            }
        }
        #endregion

        public override bool Apply(Player me, GameState.GameStateQuiz question)
        {
            return base.Apply( me, question);
        }
    }
}
