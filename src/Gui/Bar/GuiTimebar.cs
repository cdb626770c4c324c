/*
 * Runs a countdown or count-up timer drawn across percentage segments, like the simple timer, but
 * sized to a row of symbol slots. SetWeaponAndShieldIcons reads one character per slot and maps
 * each to a sprite name. It then shows that many slots and shrinks the segment row to the same
 * share of the widget width. The timer advances in Update, and progress is cut to a whole percent
 * before the segments are filled, so fills move in 1% steps. HandleFinished is raised when a
 * running count reaches its end.
 */
using System;
using Core;
using UnityEngine;

namespace Gui.Bar
{
    [RequireComponent (typeof(UIWidget))]
    public class GuiTimebar : MonoBehaviour
    {
        /// <summary>
        /// One symbol-to-sprite entry searched by GetSpriteName.
        /// </summary>
        [Serializable]
        public class GuiSpriteNameMapping
        {
            public string _symbolName;
            public string _uiSpriteName;
        }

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
        public UISprite[] _spriteSlots;
        public GuiSpriteNameMapping[] _spriteNameMapping;
        public UISprite _masterSpriteSlot;

        public float TimeLeft
        {
            get { return _timeLeft; }
        }

        public float Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// Raised only from Update when a count reaches its end. StopTimer and SetTimerFinished do
        /// not raise it.
        /// </summary>
        public event Events.QuizTimeoutEventHandler HandleFinished;

        private UIWidget _widget;
        private float _totalTime = 0f;
        private float _progress = 0f;
        private float _timeLeft = 0f;

        public enum EState
        {
            Idle,
            CountDown,
            CountUp,
            Finished
        }

        private EState _state = EState.Idle;

        /// <summary>
        /// Used in place of an empty symbol string, so every slot is shown and looked up with a
        /// space symbol.
        /// </summary>
        private string _emptySlots = "                ";

        private void Awake()
        {
            // The widget is cached here because SetWeaponAndShieldIcons reads its size.
            _widget = GetComponent<UIWidget>();
        }

        private void SetTimebarBackgroundColor(Color color)
        {
            foreach (var rangedTimebar in _rangedTimebars)
            {
                rangedTimebar._sprite.color = color;
            }
        }

        private void ScaleRangedTimebars()
        {
            int start = 0;
            for (int index = 0; index < _rangedTimebars.Length; index++)
            {
                var rangedTimebar = _rangedTimebars[index];
                var go = rangedTimebar._timeBar;

                go.SetActive(false);

                if (rangedTimebar._timeBar == null)
                {
                    rangedTimebar._timeBar = (GameObject) UnityEngine.Object.Instantiate(go);
                    rangedTimebar._timeBar.name = "[" + index + "]" + go.name + " " + (start + rangedTimebar._percentRange);
                    rangedTimebar._timeBar.transform.parent = transform;
                    rangedTimebar._timeBar.transform.position = go.transform.position;
                    rangedTimebar._timeBar.transform.localScale = go.transform.localScale;
                }
                rangedTimebar._timeBar.SetActive(true);

                if (rangedTimebar._progressBar == null)
                {
                    rangedTimebar._progressBar = rangedTimebar._timeBar.GetComponent<UIProgressBar>();
                }

                if (rangedTimebar._sprite == null)
                {
                    rangedTimebar._sprite = rangedTimebar._timeBar.GetComponent<UISprite>();
                }

                start += rangedTimebar._percentRange;
            }
        }

        private void ScaleSlotSprites(Vector2 scaleSize)
        {
            float left = _masterSpriteSlot.leftAnchor.absolute;
            float right = _masterSpriteSlot.rightAnchor.absolute;
            float top = _masterSpriteSlot.topAnchor.absolute;
            float bottom = _masterSpriteSlot.bottomAnchor.absolute;

            _masterSpriteSlot.leftAnchor.Set(0f, left * scaleSize.x);
            _masterSpriteSlot.rightAnchor.Set(0f, right * scaleSize.x);
            _masterSpriteSlot.topAnchor.Set(1f, top * scaleSize.y);
            _masterSpriteSlot.bottomAnchor.Set(0f, bottom * scaleSize.y);

            float leftSpriteSlot = _spriteSlots[0].leftAnchor.absolute * scaleSize.x;
            float rightSpriteSlot = _spriteSlots[0].rightAnchor.absolute * scaleSize.x;

            foreach (var spriteSlot in _spriteSlots)
            {
                spriteSlot.leftAnchor.Set(0f, leftSpriteSlot);
                spriteSlot.rightAnchor.Set(1f, rightSpriteSlot);
            }
        }

        /// <summary>
        /// A linear search where the first matching entry wins. It returns an empty name when
        /// nothing matches.
        /// </summary>
        protected string GetSpriteName(string symbol)
        {
            foreach (var entry in _spriteNameMapping)
            {
                if (entry._symbolName == symbol)
                {
                    return entry._uiSpriteName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Also puts the timer in Idle. For example, with 4 slots, input "ab", a widget 400 wide
        /// and ranges 50 and 50, slots 0 and 1 show, the factor is 0.5, and the segments span 0 to
        /// 100 and 100 to 200.
        /// </summary>
        public void SetWeaponAndShieldIcons(string weaponAndShield)
        {
            _state = EState.Idle;

            int start = 0;
            int totalPercent = 0;
            
            int count = weaponAndShield.Length;

            if (count == 0)
            {
                weaponAndShield = _emptySlots;
                count = _spriteSlots.Length;
            }

            // The share of slots in use, capped at 1 when there are more symbols than slots.
            float factor =(float) Mathf.Min(count, _spriteSlots.Length) / _spriteSlots.Length;
            
            Vector2 scaleSize = _widget.localSize;

            for (int i = 0; i < _spriteSlots.Length; i++)
            {
                _spriteSlots[i].gameObject.SetActive(i < count);
                if (i < count)
                {
                    _spriteSlots[i].spriteName = GetSpriteName(weaponAndShield[i].ToString());
                }
            }

            for (int index = 0; index < _rangedTimebars.Length; index++)
            {
                var rangedTimebar = _rangedTimebars[index];
            
                float startp = (float) totalPercent / 100;
                float endp = (float) rangedTimebar._percentRange / 100;

                float leftX = scaleSize.x * startp;
                float rightX = scaleSize.x * (startp + endp);

                // Only the absolute offsets change, truncated to whole units, and each anchor's
                // relative point is left as it was.
                rangedTimebar._sprite.leftAnchor.absolute = (int)(leftX * factor);
                rangedTimebar._sprite.rightAnchor.absolute = (int) (rightX * factor);

                totalPercent += rangedTimebar._percentRange;
                start += rangedTimebar._percentRange;
            }
            
        }

        private void Update()
        {
            TimeUpdate(Time.deltaTime);
        }

        private void TimeUpdate(float deltaTime)
        {
            switch (_state)
            {
                case EState.Idle:
                    break;

                case EState.CountDown:
                    _timeLeft -= deltaTime;
                    UpdateProgressBar();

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

            // Truncates to a whole percent before clamping. For example, 0.456 gives 45, and a
            // countdown overshoot of -0.02 gives -2, which becomes 0.
            int value = (int) (_progress * 100f);

            if (value < 0)
            {
                value = 0;
            } 
            else if (value > 100)
            {
                value = 100;
            }
            UpdateRangedProgressbar(value);
        }

        public void SetProgress(float progress)
        {
            _timeLeft = _totalTime * progress;
            UpdateProgressBar();
        }

        public void ClearProgressbar()
        {
            UpdateRangedProgressbar(0);
        }

        /// <summary>
        /// Integer form of the segment fill. With ranges 50, 30 and 20 at 25, the first segment is
        /// half full and the others are empty.
        /// </summary>
        private void UpdateRangedProgressbar(int progress)
        {
            int start = 0;
            
            foreach (var rangedTimebar in _rangedTimebars)
            {
                int end = start + rangedTimebar._percentRange;
                if (progress < start)
                {
                    rangedTimebar._progressBar.value = 0f;
                } else if (progress < end)
                {
                    rangedTimebar._progressBar.value = ((float) (progress - start)) / rangedTimebar._percentRange;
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
    }
}
