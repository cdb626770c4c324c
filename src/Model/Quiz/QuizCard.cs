using System;

using UnityEngine;


namespace Model.Quiz
{
    /// <summary>
    /// Quiz structure
    /// The system manage collections of quiz packages
    /// A quiz package (or quizcard pool) is a sorted collection of quizzes
    /// A quiz pool stores pairs of quizzes in streams
    /// A pair consists of a front and back quiz
    /// A quiz consists of media compounds, which can consist of
    /// * text, audio and image
    /// </summary>

    /// <summary>
    /// Handle pairs of questions/answers
    /// </summary>
    public class QuizCard
    {
        /// <summary>
        /// Index 0 holds the front and index 1 the back; the flipped accessors rely on exactly this
        /// layout.
        /// </summary>
        protected QuizMediaCompound[] _side = new QuizMediaCompound[2];
        /// <summary>
        /// Static, so one flip setting applies to every card at once; FlipCard changes how all
        /// cards present themselves.
        /// </summary>
        protected static int _flip = 0;

        private int _tagCombinationIndex = 0;

        public QuizCard(	QuizMediaCompound front, QuizMediaCompound back, int tagCombinationIndex )
        {
            // front
            _side[0] = front;
            // back
            _side[1] = back;

            _tagCombinationIndex = tagCombinationIndex;
        }

        public QuizMediaCompound Front
        {
            get
            {
                return _side[0];
            }
        }

        public QuizMediaCompound Back
        {
            get
            {
                return _side[1];
            }
        }

        /// <summary>
        /// With _flip at 1 this returns the back, so a flipped card asks its back side and expects
        /// its front as the answer.
        /// </summary>
        public QuizMediaCompound FlippedFront
        {
            get
            {
                return _side[_flip];
            }
        }

        public QuizMediaCompound FlippedBack
        {
            get
            {
                return _side[1 - _flip];
            }
        }

        public static void FlipCard(bool flip)
        {
            _flip = flip ? 1 : 0;
        }

        /// <summary>
        /// True when either side matches, so two cards sharing only a question, or only an answer,
        /// count as a match and are kept apart as distractors.
        /// </summary>
        public static bool DoesOneSideMatch(QuizCard a, QuizCard b)
        {
            bool frontMatches = QuizMediaCompound.Equals(a.Front, b.Front);
            bool backMatches = QuizMediaCompound.Equals(a.Back, b.Back);

            return frontMatches || backMatches;
        }

        /// <summary>
        /// Resolved against the package loaded now; the stored index is only meaningful for the
        /// package the card was built from.
        /// </summary>
        public int[] TagIndices
        {
            get
            {
                return QuizMediaCompound.CurrentPackage.TagCombinations[_tagCombinationIndex];
            }
        }
        public override string ToString()
        {
            return Front.Text + " | " + Back.Text;
        }
    }
}
