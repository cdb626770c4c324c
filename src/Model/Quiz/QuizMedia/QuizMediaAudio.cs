/*
 * Wraps a single Unity AudioClip as a quiz media item.
 */
using UnityEngine;

namespace Model.Quiz.QuizMedia
{
    public class QuizMediaAudio
    {
        public AudioClip audio;

        public QuizMediaAudio(AudioClip audio)
        {
            this.audio = audio;
        }
    }
}
