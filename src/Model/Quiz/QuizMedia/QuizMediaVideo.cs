/*
 * Holds an untyped video object as a quiz media item.
 */
namespace Model.Quiz.QuizMedia
{
    public class QuizMediaVideo
    {
        public object video;
    }
}
