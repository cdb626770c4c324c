/*
 * Runs a one-of-N quiz: one card's front is shown as the question, and after a reading delay the
 * answer buttons receive the backs of the question card and the other generated cards in random
 * slots. While the question is being read, Update fills the time bar over _timeToFillBars. After
 * that, ShowAndCalcTimebarValues starts the answer countdown, which can end in OnTimeOut. A press
 * or timeout goes through FinishQuizAndShowResultCoroutine, which scores the answer, updates
 * statistics, plays feedback and then calls _onQuizFinished. Special effects queued elsewhere are
 * applied each frame once the buttons are visible. Two of them, erosion and position swapping, run
 * as stoppable coroutines. Button positions are stored after the first round and restored before
 * later ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Gui.Quiz.OneOfFour
{
    public class GuiOneOfFourQuiz : GuiAbstractQuiz
    {
        //--- Editor properties----------------------------
        public GuiQuizButton[] _answerButtons;

        /// <summary>
        /// Shows the question card's front and plays its audio at the start of each round.
        /// </summary>
        public GuiMediaButton _questionButton;
        //---
        private int _correctButtonIndex;
        /// <summary>
        /// Card id of the question. It is the card whose back sits on the _correctButtonIndex
        /// button.
        /// </summary>
        private Model.Quiz.QuizcardId _correctCardId;
        /// <summary>
        /// Local positions captured after the first layout. RestoreAnswerButtonPositions puts
        /// buttons back there, undoing moves made by the swap effect.
        /// </summary>
        public Vector3[] _answerButtonPositions;

        /// <summary>
        /// Length in seconds of the reading delay. Update fills the bar over this span.
        /// </summary>
        private float _timeToFillBars;


        /// <summary>
        /// True during the reading delay and again once an answer or timeout is being processed, so
        /// only the first press of a round is scored.
        /// </summary>
        bool _ignoreButtonPress = true;
        /// <summary>
        /// Elapsed seconds of the reading-delay fill. A negative value means the bar is not being
        /// filled by Update.
        /// </summary>
        float _time = -1f;

        /// <summary>
        /// True until the first round has stored button positions and removed anchors.
        /// </summary>
        private bool _init = true;

        /// <summary>
        /// Gates ApplyQueuedSpecialEffects so effects wait until the answer buttons are filled.
        /// </summary>
        bool _buttonsVisible = false;


        /// <summary>
        /// Swap modes. CW moves each button to the next slot's position and CCW to the previous
        /// slot's. RAND_ONCE reuses one permutation for every step, while RAND draws a new
        /// permutation each step.
        /// </summary>
        enum ESwapABTypes
        {
            CW,
            CCW,
            RAND_ONCE,
            RAND
        };
        private ESwapABTypes _swapABType;
        /// <summary>
        /// Wrappers that let the erode and swap loops be stopped on their own, without
        /// StopAllCoroutines.
        /// </summary>
        private Tools.Coroutine _coroutineErodeContent = new Tools.Coroutine();
        private Tools.Coroutine _coroutineSwapAnswerButtons = new Tools.Coroutine();
        /// <summary>
        /// Seconds between swap steps. Each step's tween lasts 0.75 s.
        /// </summary>
        private float _swapABTimeToNextSwap = 1.75f;
        private List<int> _swapABButtons = new List<int>(4);

        private void Awake()
        {
            InitSpecialEffects();

            _playerTimeBar.HandleFinished += OnTimeOut;
        }

        private void Update()
        {
            UpdateShaking();

            // fill progress bar
            if (_time >= 0f)
            {
                _time += Time.deltaTime;
                // Example: with _timeToFillBars of 2 s, after 1 s the bar shows 0.5. At 1 the fill
                // stops by resetting _time to -1.
                float progress = Mathf.Min(_time / _timeToFillBars, 1f);
                _playerTimeBar.SetProgress(progress);
                if (progress >= 1f)
                {
                    _time = -1f;
                }
            }

            if (_buttonsVisible)
            {
                ApplyQueuedSpecialEffects();
            }
        }

        #region UI Events
        public void OnAnswerButtonPressed()
        {
            if (_ignoreButtonPress)
            {
                return;
            }
            // The flag is set and the timer stopped before scoring, so Progress stays frozen at
            // the press.
            _ignoreButtonPress = true;
            _playerTimeBar.StopTimer();

            FinishQuizAndShowResult();
        }

        public void OnTimeOut()
        {
            // Without a time limit, running out is ignored and the player can keep answering.
            if (Core.Game.Instance.CurrentDifficulty._hasTimeLimit)
            {
                ShowTimeUp(true);
                _ignoreButtonPress = true;
                // A null button makes the result count as wrong.
                StartCoroutine(FinishQuizAndShowResultCoroutine(null));
            }
        }

        public void OnAudioButtonPressed()
        {
            GuiMediaButton button = UIButton.current.GetComponent<GuiMediaButton>();
            button.PlayAudio();
        }
        #endregion

        private void FinishQuizAndShowResult()
        {
            var pushedButton = UIButton.current.GetComponent<GuiQuizButton>();
            StartCoroutine(FinishQuizAndShowResultCoroutine(pushedButton));
        }

        IEnumerator FinishQuizAndShowResultCoroutine(GuiQuizButton buttonPushed)
        {
            _ignoreButtonPress = true;

            bool answerIsCorrect = false;
            if (buttonPushed != null)
            {
                // Correct if the pressed button holds the question's own card, or a card that
                // shares a side with it according to DoesOneSideMatch.
                answerIsCorrect = (_correctCardId == buttonPushed._cardIndex) ||
                             (Model.Quiz.QuizCard.DoesOneSideMatch(MasterManager.Quiz.GetCard(_correctCardId), MasterManager.Quiz.GetCard(buttonPushed._cardIndex)));
                // Called only for a real press, never for a timeout.
                _onQuizButtonPressed(answerIsCorrect);
            }
            // The time passed to statistics is the maximum answer time times (1 - Progress). For
            // example, 10 s and progress 0.3 give 7 s.
            MasterManager.Quiz.UpdateStatistics(_correctCardId, answerIsCorrect, (_quizMaxAnswerTime * (1.0f - _playerTimeBar.Progress)));
            CalcSuccess(answerIsCorrect, _playerTimeBar.Progress);


            GuiQuizButton correctButton = _answerButtons[_correctButtonIndex];

            correctButton.ResetContent();
            // Erode and swap loops are stopped so buttons no longer change or move during the
            // feedback.
            StopSpecialEffectCoroutines();
            if (answerIsCorrect)
            {
                MasterAudio.PlaySound("QuestionCorrect");
                // answerIsCorrect can only be true when a button was pressed, so buttonPushed is
                // not null here.
                buttonPushed.PlayAudio();
                buttonPushed.SetButtonState(GuiQuizButton.State.Correct);
                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                MasterAudio.PlaySound("QuestionWrong");
                ShakeQuizCamera();
                if (buttonPushed != null)
                {
                    buttonPushed.SetButtonState(GuiQuizButton.State.Wrong);
                }

                // time for exercise to reach the user
                yield return new WaitForSeconds(0.3f);

                // After a miss, the right answer is revealed with its state and audio.
                _answerButtons[_correctButtonIndex].SetButtonState(GuiQuizButton.State.Correct);
                _answerButtons[_correctButtonIndex].PlayAudio();
                yield return new WaitForSeconds(0.7f);
            }

            // normal state (missed highlight)
            if (buttonPushed != null)
            {
                buttonPushed.SetButtonState(GuiQuizButton.State.Normal);
            }
            _answerButtons[_correctButtonIndex].SetButtonState(GuiQuizButton.State.Normal);

            _onQuizFinished();
            yield return null;
        }

        /// <summary>
        /// Stores the bar progress as questionTimer for a correct answer, and 0 for a wrong one. A
        /// correct answer at progress 0 or below is raised to 0.01 when the difficulty has no time
        /// limit.
        /// </summary>
        protected void CalcSuccess(bool answerIsCorrect, float answerTime)
        {
            if (answerIsCorrect)
            {
                _result.questionTimer = answerTime;
                if (answerTime <= 0)
                {
                    bool hasTimeLimit = Core.Game.Instance.CurrentDifficulty._hasTimeLimit;
                    if (!hasTimeLimit)
                    {
                        _result.questionTimer = 0.01f;
                    }
                }
            }
            else
            {
                _result.questionTimer = 0f;
            }
            _result.didSucceed = answerIsCorrect;
        }

        /// <summary>
        /// Clears the NGUI anchors of the answer and question sprites so positions set from code,
        /// such as by the swap tweens, are not recomputed from anchors.
        /// </summary>
        private void UnAnchorButtons()
        {
            for (int i = 0; i < _answerButtons.Length; ++i)
            {
                _answerButtons[i].GetComponent<UISprite>().SetAnchor((GameObject)null, 0, 0, 0, 0);
            }
            _questionButton.GetComponent<UISprite>().SetAnchor((GameObject)null, 0, 0, 0, 0);
        }

        private void StoreAnswerButtonPositions()
        {
            _answerButtonPositions = new Vector3[_answerButtons.Length];
            for (int i = 0; i < _answerButtons.Length; ++i)
            {
                _answerButtonPositions[i] = _answerButtons[i].transform.localPosition;
            }
        }

        private void RestoreAnswerButtonPositions()
        {
            // On the first round nothing has been stored yet, so there is nothing to restore.
            if (_init)
            {
                return;
            }
            for (int i = 0; i < _answerButtons.Length; ++i)
            {
                _answerButtons[i].transform.localPosition = _answerButtonPositions[i];
            }
        }

        //--- Overridden helper methods -------------------
        public override void InitView()
        {
            _buttonsVisible = false;
            RestoreAnswerButtonPositions();
            // Presses stay blocked until the reading delay of the next setup has passed.
            _ignoreButtonPress = true;
            ResetAnswerButtonHighlight();
            _playerTimeBar.SetProgress(1.0f);
            InitTimebarValues();
        }

        public override void ResetView()
        {
            InitView();

            // fade in / restart tweenscale
            TweenScale tweenScale = GetComponent<TweenScale>();
            tweenScale.ResetToBeginning();
            tweenScale.enabled = true;
            // Pending feedback or setup coroutines from a previous round are dropped before the
            // new setup starts.
            StopAllCoroutines();
            StartCoroutine(ShowButtonLabelsAndStartTimeBar());
        }

        IEnumerator ShowButtonLabelsAndStartTimeBar()
        {
            _time = -1f;
            _playerTimeBar.StopTimer();
            _playerTimeBar.ClearProgressbar();

            int numButtons = _answerButtons.Length;

            // One question is requested with numButtons cards. cardIds[0] is used as the question
            // and every id fills one answer button.
            var cardIds = MasterManager.Quiz.GenerateNewQuestions(1, numButtons, false, false);

            // The flip is set before any Flipped side is read, so the question front and the
            // answer backs come from the same orientation.
            Model.Quiz.QuizCard.FlipCard(MasterManager.Quiz.FlipSideOnChance);

            _result.Reset();

            // question button
            Model.Quiz.QuizCard card = MasterManager.Quiz.GetCard(cardIds[0]);
            _questionButton.SetLabel(card.FlippedFront);
            _questionButton.PlayAudio();

            // -----
            // answer buttons
            // -----
            for (int i = 0; i < numButtons; ++i)
            {
                _answerButtons[i].SetActive(false);
            }
            // Reading length in characters. A null or empty question text counts as 30.
            float length = (card.FlippedFront.Text != null) ? (card.FlippedFront.Text != string.Empty) ? card.FlippedFront.Text.Length : 30 : 30;
            // The delay scales _quizAnswerDelayTime per 30 characters, with
            // _quizAnswerDelayMinTime as the minimum. For example, a delay time of 3 s with 60
            // characters gives 6 s, and 10 characters give 1 s, which is then raised to the
            // minimum.
            float time = (length * Core.Game.Instance._settings._quizAnswerDelayTime) / 30f;
            time = Mathf.Max(Core.Game.Instance._settings._quizAnswerDelayMinTime, time);
            _timeToFillBars = time;
            _time=0f;
            _playerTimeBar.SetTimerFinished(time, true, true); // set dark background for progress bar
            yield return new WaitForSeconds(time);
            _ignoreButtonPress = false;

            // buttonIndices[i] is the slot for cardIds[i], so the question card lands in slot
            // buttonIndices[0]. The permutation [2,0,3,1] puts it in slot 2.
            List<int> buttonIndices = MathExtension.MathTools.CreateRandomPermutation(numButtons, null);

            _correctButtonIndex = buttonIndices[0];
            _correctCardId = cardIds[0];

            bool isFirstTest = MasterManager.Quiz.IsUntested(_correctCardId);
            _answerButtons[_correctButtonIndex].Highlight(false);
            for (int i = 0; i < numButtons; ++i)
            {
                card = MasterManager.Quiz.GetCard(cardIds[i]);
                Model.Quiz.QuizMediaCompound compound =  card.FlippedBack;
                _answerButtons[buttonIndices[i]].SetContent(compound, cardIds[i]);
                _answerButtons[buttonIndices[i]].SetActive(true);
            }
            _buttonsVisible = true;

            // An untested card gets an extra wait of _quizFirstTestDelayScale times the maximum
            // answer time before the countdown starts.
            if (isFirstTest && Core.Game.Instance._settings._quizFirstTestDelayScale > 0f)
            {
                _playerTimeBar.SetTimerFinished(_quizMaxAnswerTime, true, true); // set dark background for progress bar
                card = MasterManager.Quiz.GetCard(cardIds[0]);
                yield return new WaitForSeconds(Core.Game.Instance._settings._quizFirstTestDelayScale * _quizMaxAnswerTime);
            }

            bool showTimeBars = true;
            // After the first-test wait, _ignoreButtonPress is true only if an answer or timeout
            // has already started scoring. In that case no countdown is started.
            if (isFirstTest && _ignoreButtonPress)
            {
                showTimeBars = false;
            }
            if (showTimeBars)
            {
                ShowAndCalcTimebarValues(1f);
            }

            yield return new WaitForEndOfFrame();

            // Positions are captured once, after a frame with the full layout, before anchors are
            // removed.
            if (_init)
            {
                _init = false;
                StoreAnswerButtonPositions();
                UnAnchorButtons();
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        IEnumerator ShowCorrectAnswerAfterHalftime()
        {
            // Waits half of the time still left on the bar, then highlights the correct button.
            yield return new WaitForSeconds(0.5f * _playerTimeBar.TimeLeft);
            _answerButtons[_correctButtonIndex].Highlight(true);
            yield return null;
        }

        protected void ResetAnswerButtonHighlight()
        {
            // The loop count is fixed at 4, so at least four answer buttons are expected.
            for (int i = 0; i < 4; ++i)
            {
                _answerButtons[i].Highlight(false);
            }
        }

        internal override UIButton GetCorrectAnswerButton()
        {
            return _answerButtons[_correctButtonIndex].GetUIButton;
        }

#region Special Effects
        /// <summary>
        /// Registers the six effects this quiz can apply. ApplyQueuedSpecialEffect handles exactly
        /// these.
        /// </summary>
        void InitSpecialEffects()
        {
            AddSpecialEffect(EQuizSpecialEffects.ErodeContent);
            AddSpecialEffect(EQuizSpecialEffects.PauseTimer);
            AddSpecialEffect(EQuizSpecialEffects.ResetTimer);
            AddSpecialEffect(EQuizSpecialEffects.ShowAnswer);
            AddSpecialEffect(EQuizSpecialEffects.ShowFiftyFifty);
            AddSpecialEffect(EQuizSpecialEffects.SwapAnswerButtons);
        }

        void ApplyQueuedSpecialEffects()
        {
            if (_specialEffectsQueued == EQuizSpecialEffects.None)
            {
                // nothing to do
                return;
            }
            int max = (int)EQuizSpecialEffects.MaxEffects;
            // Walks single-bit flags 1, 2, 4 and so on below MaxEffects, in ascending bit order.
            // Each queued flag is applied, moved to the active set and removed from the queue. The
            // loop stops early once the queue is empty.
            for (int i = 1; i < max; i = i << 1)
            {
                EQuizSpecialEffects flagToCheck = (EQuizSpecialEffects)i;
                if (_specialEffectsQueued.HasFlag(flagToCheck))
                {
                    ApplyQueuedSpecialEffect(flagToCheck);
                    _specialEffectsActive.SetFlag(flagToCheck);
                    _specialEffectsQueued.ClearFlag(flagToCheck);
                    if (_specialEffectsQueued == EQuizSpecialEffects.None)
                    {
                        // no more work to do
                        break;
                    }
                }
            }
        }

        void ApplyQueuedSpecialEffect(EQuizSpecialEffects specialEffect)
        {
            switch (specialEffect)
            {
                case EQuizSpecialEffects.ErodeContent:
                {
                    ErodeContent();
                    break;
                }
                case EQuizSpecialEffects.PauseTimer:
                {
                    PauseTimer();
                    break;
                }
                case EQuizSpecialEffects.ResetTimer:
                {
                    ResetTimer();
                    break;
                }
                case EQuizSpecialEffects.ShowAnswer:
                {
                    ShowAnswer();
                    break;
                }
                case EQuizSpecialEffects.ShowFiftyFifty:
                {
                    ShowFiftyFifty();
                    break;
                }
                case EQuizSpecialEffects.SwapAnswerButtons:
                {
                    SwapAnswerButtons();
                    break;
                }
            }
        }

        void StopSpecialEffectCoroutines()
        {
            _coroutineErodeContent.StopCoroutine(this);
            _coroutineSwapAnswerButtons.StopCoroutine(this);
        }

        void ShowAnswer()
        {
            _answerButtons[_correctButtonIndex].Highlight(true);
        }

        /// <summary>
        /// Hides half of the button count, chosen at random from the wrong buttons only. With 4
        /// buttons, 2 of the 3 wrong ones disappear.
        /// </summary>
        void ShowFiftyFifty()
        {
            List<int> buttons = new List<int>();
            for (int i = 0; i < _answerButtons.Length; ++i)
            {
                if (i != _correctButtonIndex)
                {
                    buttons.Add(i);
                }
            }
            buttons = MathExtension.MathTools.CreateRandomPermutation(buttons, null);
            int n = _answerButtons.Length / 2;
            for (int i = 0; i < n; ++i)
            {
                int idx = buttons[i];
                _answerButtons[idx].SetActive(false);
                _answerButtons[idx].HideMedia();
            }
        }

        void ErodeContent()
        {
            _coroutineErodeContent.StartCoroutine(this, ErodeContentCoroutine());
        }

        IEnumerator ErodeContentCoroutine()
        {
            // A random order is drawn once per effect run, so the buttons erode in a fixed
            // sequence.
            List<int> randomIndex = MathExtension.MathTools.CreateRandomPermutation(_answerButtons.Length, null);
            while (true)
            {
                // Erosion grows as progress falls. With 4 buttons and progress 1, the value is
                // -0.4, so nothing is eroded. At 0.5 it is 1.8: the first button in the order is
                // fully eroded, the second at 0.8 and the rest at 0. At 0 it is 4, clamped to
                // index 3 with t = 1, so all buttons are fully eroded.
                float buttonTime = (1.1f * (1f - _playerTimeBar.Progress) - 0.1f) * _answerButtons.Length;
                if (buttonTime >= 0f)
                {
                    int buttonIndex = Mathf.Min((int)buttonTime, _answerButtons.Length - 1);


                    for (int i = 0, n = _answerButtons.Length; i < n; ++i)
                    {
                        int rI = randomIndex[i];
                        if (i == buttonIndex)
                        {
                            float t = buttonTime - buttonIndex;
                            _answerButtons[rI].ErodeContent(t);
                        }
                        else
                        {
                            _answerButtons[rI].ErodeContent(i < buttonIndex ? 1f : 0f);
                        }
                    }                    
                }
                yield return new WaitForEndOfFrame();
            }
        }

        void SwapAnswerButtons()
        {
            // Random.Range with ints excludes 4, so each of the four swap modes can be drawn.
            _swapABType = (ESwapABTypes)Random.Range(0,4);
            _coroutineSwapAnswerButtons.StartCoroutine(this, SwapAnswerButtonsCoroutine());
        }

        IEnumerator SwapAnswerButtonsCoroutine()
        {
            if (_swapABType == ESwapABTypes.RAND_ONCE)
            {
                _swapABButtons = MathExtension.MathTools.CreateRandomPermutation(_answerButtons.Length, null);
            }
            while (true)
            {
                if (_swapABType == ESwapABTypes.RAND)
                {
                    _swapABButtons = MathExtension.MathTools.CreateRandomPermutation(_answerButtons.Length, null);
                }

                // Buttons keep their array index and only their positions move, so
                // _correctButtonIndex stays valid. Targets are read from the current positions at
                // each step. With CW and 4 buttons, 0 moves to 1's spot, 1 to 2's, and 3 to 0's.
                // In the permutation modes, a button whose next is itself stays where it is.
                for (int i = 0; i < _answerButtons.Length; ++i)
                {
                    int next;
                    switch (_swapABType)
                    {
                        default:
                            next = (i + 1) % _answerButtons.Length;
                            break;
                        case ESwapABTypes.CCW:
                            next = (i + _answerButtons.Length - 1) % _answerButtons.Length;
                            break;
                        case ESwapABTypes.RAND_ONCE:
                            next = _swapABButtons[i];
                            break;
                        case ESwapABTypes.RAND:
                            next = _swapABButtons[i];
                            break;
                    }
                    Go.to(_answerButtons[i].transform, 0.75f, new GoTweenConfig().localPosition(_answerButtons[next].transform.localPosition, false) );
                }
                yield return new WaitForSeconds(_swapABTimeToNextSwap);
            }
        }

#endregion
    };
}
