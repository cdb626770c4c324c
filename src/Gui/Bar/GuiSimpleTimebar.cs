/*
 * Runs a timer that counts down or up over a total time and draws it across a row of segments,
 * each covering a percentage range. Awake and SetTimebarRanges lay the segments side by side by
 * their ranges. StartTimer arms the count, and Update advances it each frame, optionally slowing
 * near the end, and fills the segments from a 0 to 100 value. HandleFinished is raised when a
 * running count reaches its end.
 */
using System;
using Core;
using UnityEngine;

namespace Gui.Bar
{
    [RequireComponent (typeof(UIWidget))]
    public class GuiSimpleTimebar : MonoBehaviour
    {
        /// <summary>
        /// One bar segment. _percentRange is its share of the whole bar in percent. The two hidden
        /// fields are looked up by SetTimebarRanges.
        /// </summary>
        [Serializable]
        public class GuiRangedTimebar
        {
            public GameObject _timeBar;
            public int _percentRange;

            [HideInInspector] 
            public UIProgressBar _progressBar;

            [HideInInspector] 
            public UISprite _sprite;
        }

        public GuiRangedTimebar[] _rangedTimebars;

        public float TimeLeft
        {
            get { return _timeLeft; }
        }

        public float Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// A fraction of remaining time, compared with _timeLeft / _totalTime. A value of 0 turns
        /// the slowdown off.
        /// </summary>
        public float SetTimeHaltPercent
        {
            set { _timeHaltPercent = value; }
        }

        public event Events.QuizTimeoutEventHandler HandleFinished;

        private float _totalTime = 1f;
        private float _progress = 0f;
        private float _timeLeft = 0f;
        private float _timeHaltPercent = 0f;

        public enum EState
        {
            Idle,
            CountDown,
            CountUp,
            Finished
        }

        private EState _state = EState.Idle;

        private void Awake()
        {
            SetTimebarRanges();
        }

        /// <summary>
        /// Also returns the timer to Idle, stopping any running count. For a width of 300 and
        /// ranges 50, 30 and 20, the segments span 0 to 150, 150 to 240 and 240 to 300.
        /// </summary>
        public void SetTimebarRanges()
        {
            _state = EState.Idle;

            int totalPercent = 0;
            int startPercent = 0;

            UIWidget widget = GetComponent<UIWidget>();

            float widthX = widget.localSize.x;

            foreach (var rangedTimebar in _rangedTimebars)
            {
                rangedTimebar._progressBar = rangedTimebar._timeBar.GetComponent<UIProgressBar>();
                rangedTimebar._sprite = rangedTimebar._timeBar.GetComponent<UISprite>();

                rangedTimebar._sprite.leftAnchor.Set(0f, widthX * startPercent/100f);
                rangedTimebar._sprite.rightAnchor.Set(0f, widthX * (startPercent + rangedTimebar._percentRange) / 100f);

                startPercent += rangedTimebar._percentRange;
                totalPercent += rangedTimebar._percentRange;
            }
        }

        /// <summary>
        /// The slowdown is computed every frame, even when Idle.
        /// </summary>
        private void Update()
        {
            float timeS = Time.deltaTime;
            
            if (_timeHaltPercent > 0f)
            {
                float progress = _timeLeft / _totalTime;
                if (progress < _timeHaltPercent)
                {
                    // Below the halt fraction, frame time is scaled by exp(-5p), where p rises
                    // from 0 at the threshold to 1 at zero time. With a halt of 0.2 and progress
                    // 0.1, p is 0.5 and time runs at about 8% speed. In CountUp, _timeLeft starts
                    // at 0, so the slowdown applies at the start.
                    progress = 1f - (progress / _timeHaltPercent);
                    timeS *= Mathf.Exp(-5f * progress);
                }
            }
            
            TimeUpdate(timeS);
        }

        /// <summary>
        /// Idle and Finished ignore time, so a finished timer stays put until StartTimer or
        /// SetTimerFinished.
        /// </summary>
        private void TimeUpdate(float deltaTime)
        {
            switch (_state)
            {
                case EState.Idle:
                    break;

                case EState.CountDown:
                    _timeLeft -= deltaTime;
                    UpdateProgressBar();

                    // The bar is drawn before this clamp, but UpdateProgressBar clamps its value
                    // to 0 to 100, so overshoot never shows. Switching to Finished means the event
                    // fires once per run.
                    if (_timeLeft <= 0f)
                    {
                        _timeLeft = 0f;
                        _state = EState.Finished;

                        if (HandleFinished != null)
                        {
                            HandleFinished();
                        }
                    }
                    break;

                case EState.CountUp:
                    _timeLeft += deltaTime;
                    UpdateProgressBar();

                    if (_timeLeft >= _totalTime)
                    {
                        _timeLeft = _totalTime;
                        _state = EState.Finished;

                        if (HandleFinished != null)
                        {
                            HandleFinished();
                        }
                    }
                    break;
                
                case EState.Finished:
                    break;
            }
        }

        private void UpdateProgress()
        {
            _progress = _timeLeft / _totalTime;
        }

        private void UpdateProgressBar()
        {
            UpdateProgress();

            // Converts the fraction to percent and keeps it between 0 and 100. For example, 0.45
            // becomes 45.
            float value = _progress * 100f;

            if (value < 0f)
            {
                value = 0f;
            } 
            else if (value > 100f)
            {
                value = 100f;
            }

            UpdateRangedProgressbar(value);
        }

        /// <summary>
        /// Sets time from a fraction and redraws without changing the timer state.
        /// </summary>
        public void SetProgress(float progress)
        {
            _timeLeft = _totalTime * progress;
            UpdateProgressBar();
        }

        /// <summary>
        /// Empties the segments but leaves _timeLeft and _progress unchanged.
        /// </summary>
        public void ClearProgressbar()
        {
            UpdateRangedProgressbar(0f);
        }

        /// <summary>
        /// The whole-number part decides which segment is partly filled, and the float value sets
        /// its fill. With ranges 50, 30 and 20 at 65, the segments read 1, (65 - 50) / 30 = 0.5,
        /// and 0.
        /// </summary>
        private void UpdateRangedProgressbar(float progress)
        {
            int start = 0;
            int timeForBar = (int)progress;
            
            foreach (var rangedTimebar in _rangedTimebars)
            {
                int end = start + rangedTimebar._percentRange;
                if (timeForBar < start)
                {
                    rangedTimebar._progressBar.value = 0f;
                } else if (timeForBar < end)
                {
                    rangedTimebar._progressBar.value = (progress - start) / rangedTimebar._percentRange;
                } else
                {
                    rangedTimebar._progressBar.value = 1f;
                }

                start += rangedTimebar._percentRange;
            }
        }

        public void StopTimer()
        {
            _state = EState.Finished;
        }

        /// <summary>
        /// Only computes the fraction. The segments are first redrawn on the next Update.
        /// </summary>
        public void StartTimer(float totalTime, bool countdown)
        {
            _totalTime = totalTime;
            _timeLeft = countdown == true ? totalTime : 0f;
            _state = countdown == true ? EState.CountDown : EState.CountUp;

            UpdateProgress();
        }

        /// <summary>
        /// Sets the end state without raising HandleFinished. The segments show the start value
        /// only when updateBars is true.
        /// </summary>
        public void SetTimerFinished(float totalTime, bool countdown, bool updateBars)
        {
            _totalTime = totalTime;
            _timeLeft = countdown == true ? totalTime : 0f;
            _state = EState.Finished;
            
            UpdateProgress();
            if (updateBars == true)
            {
                UpdateProgressBar();
            }
        }

        /// <summary>
        /// Restarts only a running timer, with the same total and direction. Idle and finished
        /// timers are left alone.
        /// </summary>
        public void ResetTimer()
        {
            if (_state == EState.CountDown || _state == EState.CountUp)
            {
                StartTimer(_totalTime, _state == EState.CountDown);
            }
        }
    }
}
