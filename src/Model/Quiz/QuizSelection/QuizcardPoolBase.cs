using System;
using System.Collections.Generic;
using System.IO;
using Common.QRDebug;
using MathExtension;
using Tools.IO;

namespace Model.Quiz.QuizSelection
{
    /// <summary>
    /// The cards of the loaded package that are in play, with their stats. Cards enter the pool
    /// in package order; a subclass says how well a card is known (its proficiency) and how often
    /// it is drawn. The pool's progress is kept per package in a file of its own.
    /// </summary>
    public abstract class QuizcardPoolBase
    {
        /// <summary>
        /// Marker and version at the start of a progress file.
        /// </summary>
        private const string _progressMarker = "qcp>";
        private const int _progressVersion = 1;

        /// <summary>
        /// How many of the last asked cards are kept back from the next draw.
        /// </summary>
        private const int _numForbidden = 2;

        protected List<QuizcardStats> _stats = new List<QuizcardStats>();
        protected Dictionary<QuizcardId, QuizcardStats> _statsById = new Dictionary<QuizcardId, QuizcardStats>();
        protected List<QuizcardId> _forbidden = new List<QuizcardId>();
        // The cards drawn for the current quiz, by position.
        private List<QuizcardId> _drawnForQuiz = new List<QuizcardId>();
        protected RandomExt _random = new RandomExt();

        /// <summary>
        /// 0 is the lowest proficiency: new cards and cards just answered wrong.
        /// </summary>
        public abstract int GetProficiency(QuizcardStats stats);

        /// <summary>
        /// Relative chance of a card to be drawn; greater than 0.
        /// </summary>
        protected abstract int GetDrawWeight(QuizcardStats stats);

        public int Count
        {
            get
            {
                return _stats.Count;
            }
        }

        public void Reset()
        {
            _stats.Clear();
            _statsById.Clear();
            _forbidden.Clear();
        }

        /// <summary>
        /// Adds the first card of the package (of cardCount cards) that is not in the pool yet;
        /// null once every card is in.
        /// </summary>
        public QuizcardId AddCardToPool(int cardCount)
        {
            for (int i = 0; i < cardCount; i++)
            {
                QuizcardId id = new QuizcardId(i);
                if (!_statsById.ContainsKey(id))
                {
                    AddCardToPool(id);
                    return id;
                }
            }
            return null;
        }

        public void AddCardToPool(QuizcardId cardIndex)
        {
            if (cardIndex == null || _statsById.ContainsKey(cardIndex))
                return;

            AddStats(new QuizcardStats(cardIndex));
        }

        /// <summary>
        /// Fills the pool up to min cards (as far as the package has cards) and returns the cards
        /// added.
        /// </summary>
        public QuizcardId[] AddMinimumQuizcards(int min, int cardCount)
        {
            List<QuizcardId> added = new List<QuizcardId>();
            while (_stats.Count < min)
            {
                QuizcardId id = AddCardToPool(cardCount);
                if (id == null)
                    break;
                added.Add(id);
            }
            return added.ToArray();
        }

        public bool IsUntested(QuizcardId cardIndex)
        {
            QuizcardStats stats;
            return !_statsById.TryGetValue(cardIndex, out stats) || stats.tested == 0;
        }

        /// <summary>
        /// Draws a card to ask; null when the pool is empty. minTestStart is the position of the
        /// question within the quiz: the cards drawn for its earlier positions are left out while
        /// others remain, so a quiz asks distinct cards. The last asked cards are left out too,
        /// unless ignoreForbidden is set or nothing else is left. The first question (0) takes an
        /// untested card if there is one, so a card new to the pool is asked soon; otherwise the
        /// draw follows the weights.
        /// </summary>
        public QuizcardId GetRandomIndex(int minTestStart, bool ignoreForbidden)
        {
            // A draw for a position replaces the draws for it and the later ones.
            if (_drawnForQuiz.Count > minTestStart)
                _drawnForQuiz.RemoveRange(minTestStart, _drawnForQuiz.Count - minTestStart);
            List<QuizcardStats> unasked = _stats.FindAll(s => !_drawnForQuiz.Contains(s.cardIndex));
            List<QuizcardStats> candidates = new List<QuizcardStats>(_stats.Count);
            foreach (QuizcardStats stats in unasked)
            {
                if (ignoreForbidden || !_forbidden.Contains(stats.cardIndex))
                    candidates.Add(stats);
            }
            if (candidates.Count == 0)
                candidates.AddRange(unasked.Count > 0 ? unasked : _stats);
            if (candidates.Count == 0)
                return null;

            QuizcardId card = Draw(candidates, minTestStart);
            _drawnForQuiz.Add(card);
            return card;
        }

        private QuizcardId Draw(List<QuizcardStats> candidates, int minTestStart)
        {
            if (minTestStart <= 0)
            {
                List<QuizcardStats> untested = candidates.FindAll(s => s.tested == 0);
                if (untested.Count > 0)
                    return untested[_random.Next(untested.Count)].cardIndex;
            }

            int total = 0;
            foreach (QuizcardStats stats in candidates)
                total += GetDrawWeight(stats);

            int pick = _random.Next(total);
            foreach (QuizcardStats stats in candidates)
            {
                pick -= GetDrawWeight(stats);
                if (pick < 0)
                    return stats.cardIndex;
            }
            return candidates[candidates.Count - 1].cardIndex;
        }

        /// <summary>
        /// Counts the answer for the card (adding it to the pool if needed) and keeps it back
        /// from the next draws.
        /// </summary>
        public void UpdateStats(QuizcardId cardIndex, bool correct)
        {
            AddCardToPool(cardIndex);
            _statsById[cardIndex].Update(correct);

            _forbidden.Remove(cardIndex);
            _forbidden.Add(cardIndex);
            if (_forbidden.Count > _numForbidden)
                _forbidden.RemoveAt(0);
        }

        public int GetNumCardsAtProficiency(int proficiency)
        {
            int count = 0;
            foreach (QuizcardStats stats in _stats)
            {
                if (GetProficiency(stats) == proficiency)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// The stats of every card in the pool, in the order the cards came in.
        /// </summary>
        public List<QuizcardStats> GetQuizcardStatsList()
        {
            return new List<QuizcardStats>(_stats);
        }

        /// <summary>
        /// The pool's state in a few lines of text.
        /// </summary>
        public abstract string GetScoreText();

        /// <summary>
        /// Reads a progress file written by SaveQuizcardPoolProgress into the pool; false when
        /// there is no file or it cannot be read (an unreadable file leaves it empty). Cards beyond
        /// the loaded package (when one is loaded) are dropped, as a newer package may be shorter.
        /// </summary>
        public bool LoadQuizcardPoolProgress(string path)
        {
            if (!File.Exists(path))
                return false;

            int numPackageCards = QuizMediaCompound.CurrentPackage.Cards.Count;
            try
            {
                using (BigEndianReader reader = new BigEndianReader(File.Open(path, FileMode.Open, FileAccess.Read)))
                {
                    reader.ReadAndCheckString(_progressMarker);
                    int version = reader.ReadInt32();
                    if (version != _progressVersion)
                        throw new Exception("unknown progress version " + version);

                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        QuizcardStats stats = new QuizcardStats(new QuizcardId(reader.ReadInt32()));
                        stats.tested = reader.ReadInt32();
                        stats.correct = reader.ReadInt32();
                        stats.correctRun = reader.ReadInt32();
                        stats.Weight = reader.ReadInt32();

                        int index = (int)stats.cardIndex;
                        bool known = index >= 0 && (numPackageCards == 0 || index < numPackageCards);
                        if (known && !_statsById.ContainsKey(stats.cardIndex))
                            AddStats(stats);
                    }
                }
            }
            catch (Exception e)
            {
                ScreenMessageQueue.LogMessage("Progress file <" + path + "> unreadable: " + e.Message);
                Reset();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Progress file, big-endian: the chars "qcp>", int version (1), int card count, then per
        /// card int cardIndex, tested, correct, correctRun, Weight.
        /// </summary>
        public void SaveQuizcardPoolProgress(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            using (BigEndianWriter writer = new BigEndianWriter(File.Open(path, FileMode.Create)))
            {
                writer.WriteString(_progressMarker);
                writer.Write(_progressVersion);
                writer.Write(_stats.Count);
                foreach (QuizcardStats stats in _stats)
                {
                    writer.Write((int)stats.cardIndex);
                    writer.Write(stats.tested);
                    writer.Write(stats.correct);
                    writer.Write(stats.correctRun);
                    writer.Write(stats.Weight);
                }
            }
        }

        private void AddStats(QuizcardStats stats)
        {
            _stats.Add(stats);
            _statsById.Add(stats.cardIndex, stats);
        }
    }
}
