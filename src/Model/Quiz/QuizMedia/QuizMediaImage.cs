/*
 * Wraps a single Unity Texture2D as a quiz media item.
 */
using UnityEngine;

namespace Model.Quiz.QuizMedia
{
    public class QuizMediaImage
    {
        public Texture2D image;

        public QuizMediaImage(Texture2D image)
        {
            this.image = image;
        }
    }
}
