/*
 * Describes one side of a quiz card as indices into the text, audio and image lists of the static
 * CurrentPackage, with -1 marking a missing medium. The accessors read through that shared
 * package, so clearing or replacing its contents changes what every existing compound resolves to.
 */
using UnityEngine;

namespace Model.Quiz
{
    public class QuizMediaCompound
    {
        /// <summary>
        /// -1 means absent; reading Text, Audio or Image at -1 throws ArgumentOutOfRangeException,
        /// so check HasText, HasAudio or HasImage first.
        /// </summary>
        protected int _textIndex = -1;
        protected int _audioIndex = -1;
        protected int _imageIndex = -1;

        public QuizMediaCompound(int textIndex, int audioIndex, int imageIndex)
        {
            _textIndex = textIndex;
            _audioIndex = audioIndex;
            _imageIndex = imageIndex;
        }

        /// <summary>
        /// Shared by every compound, by QuizCard.TagIndices and by QuizManager.CurrentPackage.
        /// </summary>
        public static QuizPackage CurrentPackage = new QuizPackage();

        public string Text
        {
            get
            {
                return CurrentPackage.Texts[_textIndex];
            }
        }

        public AudioClip Audio
        {
            get
            {
                return CurrentPackage.AudioClips[_audioIndex];
            }
        }

        public Texture2D Image
        {
            get
            {
                return CurrentPackage.Images[_imageIndex];
            }
        }


        /// <summary>
        /// Only the index changes; the new index must be valid in CurrentPackage.Texts before Text
        /// is read.
        /// </summary>
        internal void ReplaceText(int textIndex)
        {
            _textIndex = textIndex;
        }

        internal void ReplaceAudio(int audioIndex)
        {
            _audioIndex = audioIndex;
        }

        internal void ReplaceImage(int imageIndex)
        {
            _imageIndex = imageIndex;
        }

        /// <summary>
        /// Text counts as equal by index or by identical string content (a side without text
        /// only equals another without); audio and image are compared only by index.
        /// </summary>
        public static bool Equals(QuizMediaCompound a, QuizMediaCompound b)
        {
            // Example: text indices 3 and 7 both holding "dog" are equal; index -1 on both sides
            // is equal by index alone.
            bool textEquals = a._textIndex == b._textIndex || 
                  (a.HasText && b.HasText &&
                  CurrentPackage.Texts[a._textIndex]==
                  CurrentPackage.Texts[b._textIndex]);

            bool audioEquals = a._audioIndex == b._audioIndex;

            bool imageEquals = a._imageIndex == b._imageIndex;

            return textEquals && audioEquals && imageEquals;
        }

        public bool HasText
        {
            get
            {
                return _textIndex != -1;
            }
        }
        public bool HasAudio
        {
            get
            {
                return _audioIndex != -1;
            }
        }
        public bool HasImage
        {
            get				
            {
                return _imageIndex != -1;
            }
        }
    }
}
