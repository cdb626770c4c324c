/*
 * Holds one loaded quiz package: its text, audio and image lists, the cards that index into them,
 * tags, tag combinations and attributions, plus a flag set for content and direction. After cards
 * and tags are filled, CreateQuizcardTagGroups builds per-tag card lists, and Clear destroys the
 * Unity assets and empties everything before the next load.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using UnityEngine;

namespace Model.Quiz
{
    public class QuizPackage
    {
        [Flags]
        public enum QuizPackageContent
        {
            None = 0x00,
            Text = 0x01,
            Audio = 0x02,
            Image = 0x04,
            Video = 0x08,
            /// <summary>
            /// The direction bits are checked through OneDirection and AlwaysBackside below.
            /// </summary>
            OneDirection = 0x40,
            /// <summary>
            /// Includes the OneDirection bit 0x40, so setting AlwaysBackside also makes
            /// OneDirection true.
            /// </summary>
            AlwaysBackside = 0x60,
            Mask = 0x7F
        }

        private QuizPackageContent _content;

        /// <summary>
        /// The media lists are indexed by the indices stored in QuizMediaCompound.
        /// </summary>
        List<string>			_text					= new List<string>();
        List<AudioClip>			_audio					= new List<AudioClip>();
        List<Texture2D>			_image					= new List<Texture2D>();
        List<QuizCard>			_quizCards				= new List<QuizCard>();
        List<string>			_quizcardTags			= new List<string>();
        /// <summary>
        /// One list of card indices per tag; empty until CreateQuizcardTagGroups runs.
        /// </summary>
        List<int>[]				_quizCardsByTagIndex	= new List<int>[0];
        /// <summary>
        /// Each entry is an array of tag indices; a card stores its position in this list.
        /// </summary>
        List<int[]>				_quizcardTagCombination	= new List<int[]>();

        List<string>			_attributions			= new List<string>();

        public List<string> Texts
        {
            get
            {
                return _text;
            }
        }

        public List<AudioClip> AudioClips
        {
            get
            {
                return _audio;
            }
        }

        public List<Texture2D> Images
        {
            get
            {
                return _image;
            }
        }

        public QuizPackageContent Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        public List<QuizCard> Cards
        {
            get
            {
                return _quizCards;
            }
        }

        public List<string> Tags
        {
            get
            {
                return _quizcardTags;
            }
        }

        public List<int>[] CardsByTagIndex
        {
            get
            {
                return _quizCardsByTagIndex;
            }
        }

        public List<int[]> TagCombinations
        {
            get
            {
                return _quizcardTagCombination;
            }
        }


        public List<string> Attributions
        {
            get
            {
                return _attributions;
            }
        }

        #region Content mask access

        public bool HasText
        {
            get
            {
                return (_content & QuizPackageContent.Text)!=0;
            }
        }

        public bool HasAudio
        {
            get
            {
                return (_content & QuizPackageContent.Audio)!=0;
            }
        }

        public bool HasImage
        {
            get
            {
                return (_content & QuizPackageContent.Image)!=0;
            }
        }

        public bool OneDirection
        {
            get
            {
                return (_content & QuizPackageContent.OneDirection)!=0;
            }
        }

        public bool AlwaysBackside
        {
            get
            {
                // Both bits 0x20 and 0x40 must be set, so OneDirection alone (0x40) gives false
                // here.
                return (_content & QuizPackageContent.AlwaysBackside)==QuizPackageContent.AlwaysBackside;
            }
        }

        #endregion

        public void Clear()
        {
            // The assets are destroyed before the lists are cleared, since afterwards no
            // references to them remain.
            FreeResources();
            Resources.UnloadUnusedAssets();

            // default setting
            _content = QuizPackageContent.OneDirection;
            _text.Clear();
            _audio.Clear();
            _image.Clear();

            _quizCards.Clear();
            _quizcardTags.Clear();
            _quizcardTagCombination.Clear();
            // A fresh empty array; CreateQuizcardTagGroups must run again after new cards are
            // loaded.
            _quizCardsByTagIndex = new List<int>[0];
            _attributions.Clear();

            System.GC.Collect();
        }

        protected void FreeResources()
        {
            foreach (AudioClip ac in _audio)
            {
                UnityEngine.Object.DestroyImmediate(ac);
            }
            foreach (Texture2D tx in _image)
            {
                UnityEngine.Object.DestroyImmediate(tx);
            }
        }

        public void CreateQuizcardTagGroups()
        {
            int numTags = _quizcardTags.Count;

            // Any tag index at or above Tags.Count throws IndexOutOfRangeException below.
            _quizCardsByTagIndex = new List<int>[numTags];
            for (int i = 0; i < numTags; i++)
            {
                _quizCardsByTagIndex[i] = new List<int>();
            }

            for (int i = 0; i < _quizCards.Count; i++)
            {
                QuizCard c = _quizCards[i];

                // A card is listed under each of its tags, e.g. card 0 with tags {0, 2} and card 1
                // with tag {2} give group 0 = {0} and group 2 = {0, 1}. TagIndices reads the
                // static QuizMediaCompound.CurrentPackage, so the result matches this instance
                // only when it is that package.
                foreach (int index in c.TagIndices)
                {
                    _quizCardsByTagIndex[index].Add(i);
                }
            }
        }

        public void CheckIntegrity()
        {
            // At least 4 cards are required; 3 cards throw.
            if (_quizCards.Count < 4)
            {
                Debug.Log("not sufficient cards in pool package");
                throw new Exception("PackageException: not enough cards in pool " + _quizCards.Count);
            }
        }

    }
}
