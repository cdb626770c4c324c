/*
 * Result of one question: success flag, and answer time, or -1 on failure.
 */
namespace Model.Quiz
{
	public struct QuizResult
	{
		public bool didSucceed;
		public float questionTimer;

		public void Reset()
		{
			didSucceed = false;
		}
		public float GetPlayerTime()
		{
			return didSucceed ? questionTimer : -1f;
		}
	}
}
