using System;

namespace Model.Quiz.QuizSelection
{
    /// <summary>
    /// Leitner boxes: a card starts in the first box (0); a right answer moves it up one box, up
    /// to the last, a wrong one sends it back to the first. So a card's box is its run of right
    /// answers, capped. Cards in lower boxes are drawn more often: each box down doubles the
    /// chance.
    /// </summary>
    public class LeitnerQuizcardPool : QuizcardPoolBase
    {
        public const int NumBoxes = 5;

        public override int GetProficiency(QuizcardStats stats)
        {
            return Math.Min(stats.correctRun, NumBoxes - 1);
        }

        protected override int GetDrawWeight(QuizcardStats stats)
        {
            return 1 << (NumBoxes - 1 - GetProficiency(stats));
        }

        public override string GetScoreText()
        {
            string text = "Cards in pool: " + Count;
            for (int box = 0; box < NumBoxes; box++)
            {
                text += "\nBox " + (box + 1) + ": " + GetNumCardsAtProficiency(box);
            }
            return text;
        }
    }
}
