/*
 * Loads one quiz package at a time into the shared static package and tracks per-card learning
 * progress in a quizcard pool. LoadNewPackage saves the progress of the old package, clears the
 * package, loads the new file and then reads the matching progress file from the progress folder
 * that Init set up. Two identifiers are kept: the selected one and the loaded one, both reset to
 * "*" when nothing is loaded. GenerateNewQuestions draws question cards from the pool and fills
 * the remaining answer slots with cards sharing a tag, and UpdateStatistics and
 * UpdateStatisticsFromScoreData feed answers back into the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Common.QRDebug;

using UnityEngine;

using Model.Quiz.QuizSelection;

using Model.RPG.Characters;

using Core;
using Tools;

namespace Model.Quiz
{
    using Game = Core.Game;
    public class QuizManager
    {
        /// <summary>
        /// Sentinel for "no package"; IsPackageLoaded, LoadPackageProgress and SavePackageProgress
        /// all treat this value as nothing selected or loaded.
        /// </summary>
        public const string _DefaultDictionaryIdentifier = "*";


        /// <summary>
        /// Set only by Init; while null, LoadPackageProgress returns false.
        /// </summary>
        protected string _progressFolder;


        // expose exception for GUI to show
        private Exception _loadException;
        protected int _cardCountPreload = 0;

        // Will be removed after loading process finished
        private string _identifier;

        /// <summary>
        /// Selected identifier; it can differ from the loaded one, as ReloadPackage resets only
        /// this one to force a reload.
        /// </summary>
        protected string _dictionaryIdentifier = _DefaultDictionaryIdentifier;
        /// <summary>
        /// Identifier of the package actually loaded; progress is saved under this name.
        /// </summary>
        protected string _loadedDictionaryIdentifier = _DefaultDictionaryIdentifier;

        protected QuizcardPoolBase _quizcardPool = new LeitnerQuizcardPool();

        protected List<string> _attributionPreload = new List<string>();

        public QuizManager()
        {
        }

        #region INDEX_ACCESS
        public QuizCard GetCard(QuizcardId index)
        {
            return CurrentPackage.Cards[(int)index];
        }

        /// <summary>
        /// AlwaysBackside gives true; otherwise two-way packages give true in 5 of 10 cases, since
        /// Random.Range(0, 10) returns 0 to 9 and values 0 to 4 pass; one-way packages give false.
        /// </summary>
        public bool FlipSideOnChance
        {
            get
            {
                // "always back" or <50% -> one direction cards always from front to back
                return	CurrentPackage.AlwaysBackside==true || 
                            (CurrentPackage.OneDirection==false && UnityEngine.Random.Range(0, 10) < 5);
            }
        }

        public string GetDictionaryIdentifier
        {
            get
            {
                return _dictionaryIdentifier;
            }
        }

        public string SetDictionaryIdentifier
        {
            set
            {
                _dictionaryIdentifier = value;
            }
        }

        public string GetProgressFolder
        {
            get
            {
                return _progressFolder;
            }
        }

        public QuizPackage CurrentPackage
        {
            get
            {
                // Every package access goes through the static QuizMediaCompound.CurrentPackage,
                // so it is shared by all managers and cards.
                return QuizMediaCompound.CurrentPackage;
            }
        }
        #endregion

        protected Exception SetException
        {
            set
            {
                _loadException = value;
            }
        }

        public Exception GetException
        {
            get
            {
                return _loadException;
            }
        }

        public bool DidSucceed
        {
            get
            {
                // Reflects only the last LoadNewPackage call, which clears the exception at its
                // start.
                return _loadException == null;
            }
        }

        public List<string> AttributionPreloaded
        {
            get
            {
                return _attributionPreload;
            }
        }
        public int CardCountPreloaded
        {
            get
            {
                return _cardCountPreload;
            }
            set
            {
                _cardCountPreload = value;
            }
        }


        /// <summary>
        /// Init quiz manager - if an error occurs this throws an exception
        /// </summary>
        public void Init(string initFolder, bool clearAllProgressData)
        {
            // Directory calls below are not caught, so file system errors reach the caller; with
            // clearAllProgressData the folder is deleted and then created empty.
            _progressFolder = Path.Combine(initFolder, "progress");

            if (clearAllProgressData)
            {
                ClearPackageAndProgress();
                ScreenMessageQueue.LogMessage("Reset all progress data!");
            }
                
            if (clearAllProgressData && Directory.Exists(_progressFolder))
            {
                Directory.Delete(_progressFolder, true);
            }

            if (!Directory.Exists(_progressFolder))
            {
                Directory.CreateDirectory(_progressFolder);
            }
        }

        public void ClearPackageAndProgress()
        {
            _quizcardPool.Reset();
            CurrentPackage.Clear();
            ClearLoadedIdentifier();
        }

        public void ClearLoadedIdentifier()
        {
            _dictionaryIdentifier = _DefaultDictionaryIdentifier;
            _loadedDictionaryIdentifier = _DefaultDictionaryIdentifier;
        }

        public void ResetCurrentProgress()
        {
            _quizcardPool.Reset();
        }

        public void ResetProgress(string packageId)
        {
            // The in-memory pool is reset only when this package is the loaded one; the file and
            // the stored progress count are reset in every case.
            if (_loadedDictionaryIdentifier == packageId)
            {
                _quizcardPool.Reset();
            }
            ResetPackageProgress(packageId);
        }

        private void ResetPackageProgress(string packageId)
        {
            // ':' is mapped to ']' for file names, e.g. "a:b" gives "progress.a]b.dgp";
            // LoadPackageProgress and SavePackageProgress use the same mapping, so all three must
            // stay in step.
            string identifier = packageId.Replace(':', ']');

            string destFn = Path.Combine(_progressFolder, "progress." + identifier + ".dgp");

            // reset progress file
            if (File.Exists(destFn))
            {
                File.Delete(destFn);
                ScreenMessageQueue.LogMessage("Delete package progress <" + packageId + ">.");
            }

            MasterManager.Packages.UpdatePackageProgress(	packageId, 0	);
            ScreenMessageQueue.LogMessage("Erased package progress <" + packageId + ">.");
        }

        public void DeleteProgressFolder()
        {
            // The folder is recreated only when it existed; when it was missing nothing is
            // created.
            if (Directory.Exists(_progressFolder))
            {
                Directory.Delete(_progressFolder, true);
                Directory.CreateDirectory(_progressFolder);
            }
        }

        public bool IsPlayerReadyForNewQuestion()
        {
            // True once the pool holds no cards at proficiency 0 or 1.
            return (_quizcardPool.GetNumCardsAtProficiency(0) <= 0 && _quizcardPool.GetNumCardsAtProficiency(1) <= 0);
        }

        public bool IsPackageLoaded(string identifier)
        {
            // While the selected id is the sentinel this returns false even when the loaded id
            // matches, which lets ReloadPackage force a load.
            if (_dictionaryIdentifier == _DefaultDictionaryIdentifier)
            {
                return false;
            }

            return _loadedDictionaryIdentifier == identifier;
        }

        public string GetLoadedPackageID
        {
            get
            {
                return _loadedDictionaryIdentifier;
            }
        }

        public void FalsifyLoadedPackageID()
        {
            // After this, LoadNewPackage no longer saves progress for the previous package and
            // IsPackageLoaded reports false.
            _loadedDictionaryIdentifier = _DefaultDictionaryIdentifier;
        }

        /// <summary>
        /// Looks up the name of the loaded package in its package pool
        /// </summary>
        public string GetLoadedPackageName
        {
            get
            {

                Dictionary<string, string> packageNameDictionary = null;

                // The Quizlet pool is checked first; for an id valid in neither pool the
                // dictionary stays null and the lookup throws, and an unknown key throws
                // KeyNotFoundException.
                if (QuizQuizletPackagePool.IsValidPackage(_loadedDictionaryIdentifier))
                {
                    packageNameDictionary = MasterManager.Packages.QuizletPackagePool.PackageList.GetPackages;
                }
                else
                {
                    if (QuizRemotePackagePool.IsValidPackage(_loadedDictionaryIdentifier))
                    {
                        packageNameDictionary = MasterManager.Packages.RemotePackagePool.PackageList.GetPackages;
                    }
                }

                return packageNameDictionary[_loadedDictionaryIdentifier];
            }
        }

        public void PreloadCardCountAndAttributions(string identifier)
        {
            string fn = string.Empty;

            // Both preload values are cleared first, so for a non-remote identifier or a missing
            // file they stay empty.
            _cardCountPreload = 0;
            _attributionPreload.Clear();

            if (QuizRemotePackagePool.IsValidPackage(identifier))
            {
                fn = QuizRemotePackagePool.GetFilename(identifier);
                try
                {
                    if (File.Exists(fn))
                    {
                        QuizPackageManager.PreloadQuizPackage(fn);
                    }
                }
                catch (Exception e)
                {
                    // Errors are only logged; the caller sees the cleared values.
                    ScreenMessageQueue.LogMessage("preloading exception catched!\n" + e.Message);
                }
                return;
            }
        }

        /// <summary>
        /// Setting the selected id back to the sentinel makes IsPackageLoaded return false, so the
        /// reload is not skipped.
        /// </summary>
        public void ReloadPackage()
        {
            if (_dictionaryIdentifier != _DefaultDictionaryIdentifier)
            {
                _dictionaryIdentifier = _DefaultDictionaryIdentifier;
            }

            LoadNewPackage(_loadedDictionaryIdentifier);
        }

        public bool LoadNewPackage(string identifier)
        {
            // Handed to LoadPackageByIdentifier through this field and cleared by
            // FinalizePackageLoading.
            _identifier = identifier;
            SetException = null;

            // False only when the package is already loaded; a failed load still returns true, so
            // callers check DidSucceed or GetException.
            if (IsPackageLoaded(identifier))
            {
                return false;
            }

            if (_loadedDictionaryIdentifier != _DefaultDictionaryIdentifier)
            {
                // Saving comes before CurrentPackage.Clear because SavePackageProgress reads the
                // loaded card count.
                SavePackageProgress();
            }

            CurrentPackage.Clear();
            // Reset before loading so that a throw below leaves no package marked as loaded.
            _loadedDictionaryIdentifier = _DefaultDictionaryIdentifier;

            try
            {
                LoadPackageByIdentifier();
            }
            catch (Exception e)
            {
                ScreenMessageQueue.LogMessage("loading exception catched!\n" + e.Message);
                SetException = e;
            }
            return true;
        }

        public bool LoadPackageFinished()
        {
            return true;
        }

        /// <summary>
        /// The loading process has finished
        /// </summary>
        public void FinalizePackageLoading()
        {
            _identifier = string.Empty;
            QuizPackageManager.FinalizePackageLoading();
        }

        protected void LoadPackageByIdentifier()
        {
            string identifier = _identifier;
            ScreenMessageQueue.LogMessage("Quiz Manager load package " + identifier);

            string fn = string.Empty;

            // The Quizlet pool wins over the remote pool; for an id valid in neither, the empty
            // file name is passed on.
            if (QuizQuizletPackagePool.IsValidPackage(identifier))
            {
                fn = QuizQuizletPackagePool.GetFilename(identifier);
            }
            else
            {
                if (QuizRemotePackagePool.IsValidPackage(identifier))
                {
                    fn = QuizRemotePackagePool.GetFilename(identifier);
                }
            }

            QuizPackageManager.LoadQuizPackage(CurrentPackage, fn);
            // Both identifiers are set only after the package file loaded without throwing.
            _loadedDictionaryIdentifier = identifier;

            _dictionaryIdentifier = identifier;

            // update recent package list
            MasterManager.Packages.UpdateRecentList(_loadedDictionaryIdentifier);
            MasterManager.Packages.UpdatePackageNumCards(	_loadedDictionaryIdentifier, CurrentPackage.Cards.Count	);

            // Must come after the identifier assignments, since LoadPackageProgress reads
            // _dictionaryIdentifier to build the file name.
            LoadPackageProgress();
        }

        /// <summary>
        /// Loads the progress of the current package
        /// </summary>
        public bool LoadPackageProgress()
        {
            if (_progressFolder == null ||
                    _dictionaryIdentifier == _DefaultDictionaryIdentifier)
            {
                return false;
            }

            string identifier = _dictionaryIdentifier.Replace(':', ']');

            string fn = Path.Combine(_progressFolder, "progress." + identifier + ".dgp");

            // The pool is reset first, so a failed load leaves an empty pool rather than the
            // previous package's progress.
            _quizcardPool.Reset();
            if ( _quizcardPool.LoadQuizcardPoolProgress( fn ) == false )
            {
                ScreenMessageQueue.LogMessage("Failed to load package progress <" + _dictionaryIdentifier + ">.");
                return false;
            }

            // Stored progress is the number of entries in the stats list.
            MasterManager.Packages.UpdatePackageProgress(	
                                           _dictionaryIdentifier, GetQuizcardStatsList().Count	);

            ScreenMessageQueue.LogMessage("Load package progress <" + _dictionaryIdentifier + ">.");

            return true;
        }

        public void SavePackageProgress()
        {
            if (_loadedDictionaryIdentifier == _DefaultDictionaryIdentifier)
                return;

            // update highscore
            if (Core.Game.Instance.GetDungeonFloor != null &&
                    Core.Game.Instance.GetDungeonFloor.GetLocalPlayer != null)
            {
                // The character is cast to Player; a score is recorded per difficulty index.
                Player player = (Player)Core.Game.Instance.GetDungeonFloor.GetLocalPlayer._character;

                if (player != null)
                {
                    MasterManager.Packages.UpdatePackageScore(	
                        _loadedDictionaryIdentifier, 
                        Game.Instance._settings._difficultyIndex, 
                        player.Score);
                }
            }

            // no save progress on tiral package
            if (Game.Instance.CurrentDifficulty._trivia)
                return;

            string identifier = _loadedDictionaryIdentifier.Replace(':', ']');

            string fn = Path.Combine(_progressFolder, "progress." + identifier + ".dgp");
            _quizcardPool.SaveQuizcardPoolProgress(fn);

            ScreenMessageQueue.LogMessage("Save package progress <" + _loadedDictionaryIdentifier + ">.");

            int numCards = MasterManager.Quiz.CurrentPackage.Cards.Count;

            // not save progress if no cards are loaded
            if (numCards > 0)
            {
                // The progress count is the size of the stats list; with no cards loaded the
                // stored count stays unchanged.
                int numLearned = MasterManager.Quiz.GetQuizcardStatsList().Count;
                MasterManager.Packages.UpdatePackageProgress(	_loadedDictionaryIdentifier, numLearned	);
            }
            else
            {
                ScreenMessageQueue.LogMessage("No cards loaded " + _loadedDictionaryIdentifier);
            }
        }

        public List<QuizSelection.QuizcardStats> GetQuizcardStatsList()
        {
            return _quizcardPool.GetQuizcardStatsList();	
        }

        public QuizcardId[] SetNumberOfCardsInPool(int minNumber)
        {
            // Passes the package card count along with minNumber to the pool.
            return	_quizcardPool.AddMinimumQuizcards( minNumber, CurrentPackage.Cards.Count	);
        }

        public int NumberOfCardsInPool()
        {
            return _quizcardPool.Count;
        }

        public QuizcardId AddCardToPool()
        {
            return	_quizcardPool.AddCardToPool( CurrentPackage.Cards.Count	);
        }


        protected QuizcardId GenerateRandomQuestion(int minTestStartIndex, bool ignoreForbidden)
        {
            return _quizcardPool.GetRandomIndex(minTestStartIndex, ignoreForbidden);
        }

        private List<QuizcardId> _internalResults =	new List<QuizcardId>(8);
        private List<QuizcardId> _internalIndices =	new List<QuizcardId>(8);

        /// <summary>
        /// Returns the shared _internalResults list, which the next call clears, so callers must
        /// copy it to keep it. With 1 question and 4 answers, numCards=4 and numFromPool=1: one
        /// card is picked from the pool, then three same-tag distractors.
        /// </summary>
        public List<QuizcardId> GenerateNewQuestions(	int numQuestions, 
            int numAnswers, 
            bool allowAmbiguity, 
            bool ignoreForbidden	)
        {
            // Example with 3 questions and 1 answer: numCards=3 and numFromPool=1, so one slot
            // comes from the pool and two from the tag groups.
            int numCards = Mathf.Max(numQuestions, numAnswers);
            int numFromPool = Mathf.Min(numQuestions, numAnswers);

            _internalResults.Clear();
            _internalIndices.Clear();

            // Shared by all distractor slots of one call; each tag-based draw lowers it by one,
            // and once it drops below 0 (after 101 such draws) one-side matches are accepted.
            int ambiguity = 100;
            for (int i = 0; i < numCards; i++)
            {
                QuizcardId qi = new QuizcardId( -1 );

                // Caps the retries for one slot at 100; when they run out the last drawn card is
                // used anyway, even if it repeats.
                int numLoops = 100;

                // ask on several answers -> don't repeat
                if (i < numFromPool)
                {
                    do
                    {
                        // The slot number is passed as minTestStartIndex.
                        qi = GenerateRandomQuestion(i, ignoreForbidden);
                        numLoops--;
                    }
                    while (Contains(_internalIndices, qi, allowAmbiguity) && numLoops > 0);

                    if (numLoops <= 0)
                    {
                        ScreenMessageQueue.LogMessage("min search failed!");
                    }

                    _internalIndices.Add(qi);
                }
                else
                {
                    // same words when possible 
                    do
                    {
                        {
                            // Distractors follow the first tag of the first pooled card, so at
                            // least one pooled card is needed: with numQuestions or numAnswers at
                            // 0 the list is empty and this index throws.
                            int[] indices = CurrentPackage.Cards[(int)_internalIndices[0]].TagIndices;
                            if (indices.Length > 0)
                            {
                                int index = UnityEngine.Random.Range(	0, 
                                    CurrentPackage.CardsByTagIndex[indices[0]].Count);

                                // Picks a random card from that tag's group, e.g. a group of 6
                                // card indices gives Range(0, 6).
                                qi = new QuizcardId(CurrentPackage.CardsByTagIndex[indices[0]][index]);
                                ambiguity--;
                            }
                            else
                            {
                                // An untagged card falls back to any card of the package, and
                                // these draws do not lower the ambiguity budget.
                                qi = new QuizcardId(UnityEngine.Random.Range(0, CurrentPackage.Cards.Count));
                            }
                        }

                        numLoops--;
                    }
                    while (Contains(_internalIndices, qi, (allowAmbiguity || ambiguity < 0)) && numLoops > 0);

                    if (numLoops <= 0)
                    {
                        ScreenMessageQueue.LogMessage("max search failed!");
                    }

                    _internalIndices.Add(qi);
                }
                _internalResults.Add(qi);
            }

            return _internalResults;
        }

        private bool Contains(List<QuizcardId> indices, QuizcardId index, bool allowAmbiguity)
        {
            // An exact id match always counts; with ambiguity disallowed, a card whose front or
            // back equals a chosen card's also counts as already taken.
            bool found = indices.Contains(index);

            // check on ambiguity
            if (!found && !allowAmbiguity)
            {
                QuizCard card = CurrentPackage.Cards[(int)index];

                foreach (int i in indices)
                {
                    QuizCard c = CurrentPackage.Cards[i];

                    if (QuizCard.DoesOneSideMatch(card, c))
                    {
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        public bool IsUntested(QuizcardId selectionIndex)
        {
            return	_quizcardPool.IsUntested(selectionIndex);
        }

        public void UpdateStatistics(QuizcardId cardIndex, bool correct, float answerTime = -1.0F)
        {
            // Checked before the pool update below, which changes the card's tested state.
            bool isUntested = Core.Game.Instance.CurrentDifficulty._trivia == false && IsUntested(cardIndex);
            if (isUntested)
            {
                // Outside trivia mode the first answer to a card does not record its answer time.
                answerTime = -1.0F; // -1 means no time available, discard this time
            }

            Core.Game.GetScoreData.QuestionAsked(cardIndex, correct, answerTime);
            _quizcardPool.UpdateStats(cardIndex, correct);
        }

        public string GetScoreText()
        {
            return _quizcardPool.GetScoreText();
        }

        internal void UpdateStatisticsFromScoreData(GameData.ScoreData scoreData)
        {
            if (Core.Game.Instance.CurrentDifficulty._trivia == true)
                return;

            // Restores only when the score data knows more cards than the pool; otherwise the pool
            // is kept as it is.
            if (NumberOfCardsInPool() < scoreData._cardstats.Count)
            {
                ScreenMessageQueue.LogMessage("Override package progress! Restore progress by score data.");
                _quizcardPool.Reset();

                foreach (var slot in scoreData._cardstats)
                {
                    QuizcardId index = slot.Key;
                    QuizcardStats stats = slot.Value;

                    // Replay order: wrong answers come after correct ones, and the final correct
                    // run is replayed last, so it stays the latest streak. With tested 5, correct
                    // 3 and correctRun 2: correctBeforeRun=1 and testedBeforeRun=3, so 1 correct,
                    // then 2 wrong, then 2 correct.
                    int correctBeforeRun = stats.correct - stats.correctRun;
                    int testedBeforeRun = stats.tested - stats.correctRun;
                    int i = 0;

                    // The card is added before its answers are replayed.
                    AddCardToPool(index);

                    for (; i < correctBeforeRun; i++)
                    {
                        _quizcardPool.UpdateStats(index, true);
                    }

                    for (; i < testedBeforeRun; i++)
                    {
                        _quizcardPool.UpdateStats(index, false);
                    }

                    // The counter restarts so the final loop runs exactly correctRun times.
                    i = 0;
                    for (; i < stats.correctRun; i++)
                    {
                        _quizcardPool.UpdateStats(index, true);
                    }

                }
            }
        }

        internal void AddCardToPool(QuizcardId cardIndex)
        {
            // Adds this particular card, unlike the public overload, which passes the package card
            // count.
            _quizcardPool.AddCardToPool(cardIndex);
        }
    }
}
