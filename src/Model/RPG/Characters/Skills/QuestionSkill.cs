/*
 * Base for quiz skills that each trigger one special effect on the current quiz question.
 * Subclasses pick the effect in their constructor and may name a sound. Apply asks the quiz state
 * to apply the effect and charges Geniuspoints only when it succeeds. Quiz skills do not upgrade.
 */
using Model.RPG.Characters;
using Model.RPG.Characters.Skills;
using Model.Quiz;
using MathExtension;

namespace Model.RPG.Characters.Skills
{
    using Model;
    public abstract class QuestionSkill : AbstractSkill
    {
        /// <summary>
        /// Effect requested from the quiz; it stays at the enum default unless a subclass
        /// constructor sets it.
        /// </summary>
        protected Gui.Quiz.GuiAbstractQuiz.EQuizSpecialEffects _quizSpecialEffect;

        public QuestionSkill()
        { // ctor
        }

        public QuestionSkill(int gpCost) // ctor
        {
            _gpCost = gpCost;
        }

        /// <summary>
        /// An empty id means no sound is played on use.
        /// </summary>
        public virtual string SoundId
        {
            get
            {
                return string.Empty;
            }
        }

        // called at clicking start in mainMenu.
        public virtual bool Apply(Player me, GameState.GameStateQuiz question)
        {
            // With no player, the effect is applied at no cost and its result is returned
            // directly.
            if (null != me) // skills are usable only from character sheet
            {
                if (me.Geniuspoints.Current < _gpCost)
                {
                    return false;
                }
                // Points are deducted only after the effect applies, so a refused effect costs
                // nothing.
                if (question.ApplySpecialEffect(_quizSpecialEffect))
                {
                    // play a one go sound
                    if (SoundId != string.Empty)
                    {
                        MasterAudio.PlaySound(SoundId);
                    }
                    me.Geniuspoints.Add(-_gpCost);
                    return true;
                }
                // we don't reach the point: failed to apply
            }
            else
            {
                return question.ApplySpecialEffect(_quizSpecialEffect);
            }
            return false;
        }

        public override void Upgrade()
        {
            /* NOP */
        }

        public override string UpgradeInfoString(bool upgrade)
        {
            return UpgradeInfoStringFormatter(upgrade, this, this);
        }
    }
}
