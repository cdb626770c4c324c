namespace Model.Quiz.QuizSelection
{
    /// <summary>
    /// What is known about one card: how often it was asked, answered right, right in a row
    /// (correctRun), and Weight, the number of wrong answers since the last right one. A class, so
    /// ScoreData and the card pool update it in place through their dictionaries.
    /// </summary>
    public class QuizcardStats
    {
        public QuizcardId cardIndex;
        public int tested;
        public int correct;
        public int correctRun;
        public int Weight;

        public QuizcardStats()
        {
        }

        public QuizcardStats(QuizcardId index)
        {
            cardIndex = index;
        }

        /// <summary>
        /// Same bookkeeping as ScoreData.QuestionAsked: a right answer extends the run and clears
        /// the weight, a wrong one ends the run and adds to the weight.
        /// </summary>
        public void Update(bool isCorrect)
        {
            ++tested;
            if (isCorrect)
            {
                ++correct;
                ++correctRun;
                Weight = 0;
            }
            else
            {
                ++Weight;
                correctRun = 0;
            }
        }
    }
}
