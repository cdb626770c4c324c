/*
 * Runs a matching round: question buttons (left) and answer buttons (right) show the two sides of
 * the same cards, and the player clears the board by picking one of each side that belong
 * together. A press goes through SetButton, which keeps at most one selection per side, and then
 * CheckMatchingPair, which judges the pair once both sides are selected. A match hides both
 * buttons and counts them down. A miss cuts the time bar and shakes the camera. ResetView must run
 * InitView before the setup coroutine, because the setup only fills buttons whose card id has been
 * reset to -1.
 */
using UnityEngine;
using System.Collections;
using Events;

namespace Gui.Quiz.Matching
{
    public class GuiMatchingQuiz : GuiAbstractQuiz
    {

        /// <summary>
        /// Editor-facing pairing of one left (question) button with one right (answer) button.
        /// Awake flattens the pairs into _buttons with question at an even slot and answer at the
        /// next odd slot.
        /// </summary>
        [System.Serializable]
        public class GuiMatchingButtonPair
        {
            public GuiMatchingButton _question;
            public GuiMatchingButton _answer;
        };

        //--- Editor fields -------------------------------
        public GuiMatchingButtonPair[] _buttonPairs;
        //---

        //--- Members -------------------------------------
        private GuiMatchingButton[] _buttons;

        /// <summary>
        /// Slot in _buttons of the currently selected left button, or -1 when no left button is
        /// selected. The right-side field below works the same way.
        /// </summary>
        private int _lastLeftButton = -1;
        private int _lastRightButton = -1;
        /// <summary>
        /// Buttons still visible. ResetButtonHighlight sets it to _buttons.Length. Each match
        /// subtracts 2, and reaching 0 ends the quiz, e.g. 3 pairs give 6, 4, 2, 0.
        /// </summary>
        private int _numActive = 6;

        private float _halfTime;
        //---

        private void Awake()
        {
            // A running-out time bar ends the round through OnTimeOut.
            _playerTimeBar.HandleFinished += OnTimeOut;

            // Flattened layout: pair k gives the question at slot 2k and the answer at 2k+1, so
            // even slots are the left column and odd slots the right one.
            _buttons = new GuiMatchingButton[_buttonPairs.Length * 2];
            int i = 0;
            foreach (GuiMatchingButtonPair pair in _buttonPairs)
            {
                pair._question._left = true;
                pair._question._buttonIndex = i << 1;
                _buttons[i++] = pair._question;

                pair._answer._left = false;
                pair._answer._buttonIndex = pair._question._buttonIndex + 1;
                _buttons[i++] = pair._answer;
            }
        }

        /// <summary>
        /// Shaking is advanced every frame, and _halfTime counts down from the value set when the
        /// round starts.
        /// </summary>
        void Update()
        {
            UpdateShaking();

            _halfTime -= Time.deltaTime;
        }

        //--- UI methods ----------------------------------
        public void OnAnswerButtonPressed()
        {
            // UIButton.current is the button whose click raised this event. The order matters:
            // SetButton must record the new selection before CheckMatchingPair looks at both
            // sides.
            GuiMatchingButton button = UIButton.current.GetComponent<GuiMatchingButton>();
            button.PlayAudio();
            SetButton(button);
            CheckMatchingPair();
        }
        //---

        void SetButton(GuiMatchingButton button)
        {
            // Only the previous selection on the same side is replaced. Pressing left slot 4 while
            // slot 2 is selected unhighlights 2 and highlights 4. Pressing the same button again
            // unhighlights and rehighlights it.
            int lastButton = button._left ? _lastLeftButton : _lastRightButton;
            if (button._left)
            {
                _lastLeftButton = button._buttonIndex;
            }
            else
            {
                _lastRightButton = button._buttonIndex;
            }

            if (lastButton >= 0)
            {
                _buttons[lastButton].Highlight(false);
            }
            button.Highlight(true);
        }

        void CheckMatchingPair()
        {
            // Nothing is judged until one button from each side is selected.
            if (_lastLeftButton >= 0 && _lastRightButton >= 0)
            {
                Model.Quiz.QuizcardId leftQC = _buttons[_lastLeftButton]._cardIndex;
                Model.Quiz.QuizcardId rightQC = _buttons[_lastRightButton]._cardIndex;

                // Equal card ids always match. Otherwise two different cards still count as a
                // match when DoesOneSideMatch reports a shared side.
                bool match = (leftQC == rightQC) || Model.Quiz.QuizCard.DoesOneSideMatch(MasterManager.Quiz.GetCard(leftQC), MasterManager.Quiz.GetCard(rightQC));
                if (match)
                {
                    _buttons[_lastLeftButton].gameObject.SetActive(false);
                    _buttons[_lastRightButton].gameObject.SetActive(false);
                    _numActive -= 2;
                    // On a match only the left button's card statistic is recorded. On a miss both
                    // cards are recorded as failed.
                    MasterManager.Quiz.UpdateStatistics(_buttons[_lastLeftButton]._cardIndex, true);
                    _result.didSucceed = true;
                    if (_numActive == 0)
                    {
                        QuizFinished();
                    }
                    MasterAudio.PlaySound("QuestionCorrect");
                }
                else
                {
                    _buttons[_lastLeftButton].Highlight(false);
                    _buttons[_lastRightButton].Highlight(false);
                    MasterManager.Quiz.UpdateStatistics(_buttons[_lastLeftButton]._cardIndex, false);
                    MasterManager.Quiz.UpdateStatistics(_buttons[_lastRightButton]._cardIndex, false);
                    _result.didSucceed = false;
                    // The penalty is the difficulty's _timePercentPenalty at _settingIndex,
                    // subtracted directly from the bar's progress. With progress 0.8 and penalty
                    // 0.1, the bar drops to 0.7.
                    float penalty = Core.Game.Instance._settings._difficultySettings[_settingIndex]._timePercentPenalty;
                    _playerTimeBar.SetProgress(_playerTimeBar.Progress - penalty);
                    MasterAudio.PlaySound("QuestionWrong");
                    ShakeQuizCamera();
                }
                // The selection is cleared after every judged pair, so the next press starts a new
                // pair.
                _lastLeftButton = -1;
                _lastRightButton = -1;
            }
        }

        /// <summary>
        /// Takes the card of the current selection, preferring the left side. If that card has
        /// never been tested, it highlights every button carrying that card id, which covers both
        /// its front and its back.
        /// </summary>
        void HighlightButtonsOnFirstTest()
        {
            bool firstTest = false;
            Model.Quiz.QuizcardId index = new Model.Quiz.QuizcardId(-1);
            if (_lastLeftButton >= 0)
            {
                index = _buttons[_lastLeftButton]._cardIndex;
                firstTest = MasterManager.Quiz.IsUntested(index);
            }
            else if (_lastRightButton >= 0)
            {
                index = _buttons[_lastRightButton]._cardIndex;
                firstTest = MasterManager.Quiz.IsUntested(index);
            }

            // highlight if its the first test -> only show correct buttons
            if (firstTest)
            {
                for (int i = 0; i < _buttons.Length; ++i)
                {
                    if (_buttons[i]._cardIndex == index)
                    {
                        _buttons[i].Highlight(true);
                    }
                }
            }
        }

        /// <summary>
        /// The time-up view is shown at once. The finish callback is delayed 0.75 s by
        /// TimeUpCoroutine.
        /// </summary>
        public void OnTimeOut()
        {
            ShowTimeUp(true);
            MasterAudio.PlaySound("QuestionWrong");
            StartCoroutine(TimeUpCoroutine());
        }

        private void QuizFinished()
        {
            ResetButtonHighlight();
            StartCoroutine(FinishQuizAndShowResultCoroutine());
        }

        private IEnumerator FinishQuizAndShowResultCoroutine()
        {
            _onQuizFinished();
            yield return null;
        }

        private IEnumerator TimeUpCoroutine()
        {
            yield return new UnityEngine.WaitForSeconds(0.75f);
            // Nested start, so the finish coroutine completes inside this one.
            yield return StartCoroutine(FinishQuizAndShowResultCoroutine());
        }

        //--- Overridden helper methods -------------------
        public override void InitView()
        {
            _result.Reset();
            ResetButtonHighlight();
            _playerTimeBar.SetProgress(1.0f);
            InitTimebarValues();
        }

        /// <summary>
        /// StopAllCoroutines discards any pending time-up or finish coroutine from the previous
        /// round before the new round is laid out.
        /// </summary>
        public override void ResetView()
        {
            InitView();

            TweenScale tweenScale = GetComponent<TweenScale>();
            tweenScale.ResetToBeginning();
            tweenScale.enabled = true;
            StopAllCoroutines();
            StartCoroutine(ShowButtonLabelsAndStartTimeBar());
        }

        IEnumerator ShowButtonLabelsAndStartTimeBar()
        {
            _playerTimeBar.StopTimer();
            _playerTimeBar.ClearProgressbar();

            // Number of cards per round, one per pair. For example, 6 buttons give 3 cards.
            int halfButtons = _buttons.Length >> 1;

            // The flip is chosen before the loop, so every card's FlippedFront and FlippedBack use
            // the same orientation this round.
            Model.Quiz.QuizCard.FlipCard(MasterManager.Quiz.FlipSideOnChance);
            var indices = MasterManager.Quiz.GenerateNewQuestions(halfButtons, halfButtons, false, false);
            for (int i = 0; i < halfButtons; ++i)
            {
                Model.Quiz.QuizcardId index = indices[i];

                //--- get free button position for left media
                int safetyCount = 100;
                int li;
                do
                {
                    safetyCount--;
                    // Random.Range with ints excludes the upper bound. With halfButtons 3 this
                    // gives 0, 1 or 2, shifted to an even left slot 0, 2 or 4. It retries until it
                    // finds a slot whose card id is still negative, giving up and logging after
                    // 100 tries.
                    li = Random.Range(0, halfButtons) << 1;
                } while (((int)_buttons[li]._cardIndex >= 0) && (safetyCount > 0));
                if (safetyCount <= 0)
                {
                    UnityEngine.Debug.Log("mq.left failed");
                }

                //--- get free button position for right media
                safetyCount = 100;
                int ri;
                do
                {
                    // Same draw for the right column: (r << 1) + 1 gives an odd slot 1, 3 or 5.
                    ri = (Random.Range(0, halfButtons) << 1) + 1;
                } while ((int)_buttons[ri]._cardIndex >= 0);
                if (safetyCount <= 0)
                {
                    UnityEngine.Debug.Log("mq.right failed");
                }

                var card = MasterManager.Quiz.GetCard(index);
                // Both sides get the same card id, which is what CheckMatchingPair compares first.
                _buttons[li].SetContent(card.FlippedFront, index);
                _buttons[ri].SetContent(card.FlippedBack, index);
            }
            ShowAndCalcTimebarValues(3.0f);
            // Half of the time left once the bar values are computed.
            _halfTime = 0.5f * _playerTimeBar.TimeLeft;

            yield return null;
        }

        void ResetButtonHighlight()
        {
            _numActive = _buttons.Length;
            _lastLeftButton = -1;
            _lastRightButton = -1;
            for (int i = 0; i < _buttons.Length; ++i)
            {
                _buttons[i].gameObject.SetActive(true);
                _buttons[i].Highlight(false);
                _buttons[i]._cardIndex = new Model.Quiz.QuizcardId(-1);
                // Each button's _buttonIndex is set to its own array slot, which SetButton stores
                // and later uses to index _buttons.
                _buttons[i]._buttonIndex = i;
            }
        }
    }
};
