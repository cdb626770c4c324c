/*
 * Binds a Player's hit points and genius points to the HUD. ResetAndRegisterPlayerCallbacks first
 * sets both step bars, the health warning, the monster-hit view and the two "current/max" labels
 * from the player's values. It then subscribes to the player's change events, so later changes
 * update the same views. Holding an info button shows a popup after a configured delay, and
 * releasing it hides the popup. GuiPointBar is a separate single-bar view that animates its fill
 * and number from the old value to the new one across frames.
 */
using System.Collections;
using Core;
using Model.RPG.Characters;
using UnityEngine;

namespace Gui.Bar
{
    public class GuiHGPointBars : AbstractUpdateView
    {
        public GuiStepProgressBar _hitPointsBar;
        public GuiStepProgressBar _geniusPointsBar;

        public GuiHealthWarningView _healthWarningView;

        public GuiMonsterHit _monsterHitView;
        
        public GameObject _hitpointInfo;
        public GameObject _geniuspointInfo;
        public UILabel _hitpointInfoLabel;
        public UILabel _geniuspointInfoLabel;

        #region UNITY
    
        void Start()
        {
        }

        #endregion UNITY



        public override void ResetView()
        {
        }
        
        /// <summary>
        /// Each call adds the two handlers again and none are removed here. Calling it twice for
        /// one player makes every change update the views twice.
        /// </summary>
        public void ResetAndRegisterPlayerCallbacks(Player player)
        {
            _hitPointsBar.Reset(player.Hitpoints);
            _geniusPointsBar.Reset(player.Geniuspoints);

            _healthWarningView.OnHitpointsChanged(player.Hitpoints);
            
            // Zero delta and zero change hand the monster-hit view the current value with no
            // change attached.
            _monsterHitView.OnPointsChanged(player.Hitpoints, 0, 0);

            SetHitpointInfo(player);
            SetGeniuspointInfo(player);
            
            player.HandleHitpointsChanged += this.OnHitpointsChanged;
            player.HandleGeniuspointsChanged += this.OnGeniuspointsChanged;
        }

        public void OnGeniuspointsChanged(Character character, int delta, int changed)
        {
            // Events whose value did not actually move are ignored, so nothing is redrawn.
            if (changed == 0)
            {
                return;
            }

            // The cast holds because these handlers are only registered on a Player in
            // ResetAndRegisterPlayerCallbacks.
            var player = (Player) character;
            _geniusPointsBar.OnPointsChanged(player.Geniuspoints, delta, changed);

            SetGeniuspointInfo(player);
        }

        public void OnHitpointsChanged(Character character, int delta, int changed)
        {
            if (changed == 0)
            {
                return;
            }
            
            var player = (Player) character;
            _hitPointsBar.OnPointsChanged(player.Hitpoints, delta, changed);

            _healthWarningView.OnHitpointsChanged(player.Hitpoints);

            _monsterHitView.OnPointsChanged(player.Hitpoints, delta, changed);

            SetHitpointInfo(player);
        }

        void SetHitpointInfo(Player player)
        {
            _hitpointInfoLabel.text = player.Hitpoints.Current + "/" + player.Hitpoints.Max;
         }
        /// <summary>
        /// Waits the configured delay, marks GUI input as clicked, places the popup horizontally,
        /// then shows it.
        /// </summary>
        IEnumerator DelayShowHitpointInfo()
        {
            yield return new WaitForSeconds(Game.Instance._settings._delayTimeForInfo);
        
            Game.Instance._guiInput = Game.GuiInputType.Clicked;
            
            UIWidget widget = _hitpointInfo.GetComponent<UIWidget>();
            float w = 0.5f * widget.localSize.x;
            float x = widget.leftAnchor.target.transform.position.x;
            // The popup's relative anchor moves left as the target's world x grows. x = -0.5 gives
            // 0.7, x = 0 gives 0.5, and x = 0.5 gives 0.3.
            float fx = 0.7f - 0.4f * (x + 0.5f);
            // Both sides share the relative point fx and are offset by plus and minus half the
            // widget width. This centres the popup on fx and keeps its width.
            widget.leftAnchor.Set(fx, -w);
            widget.rightAnchor.Set(fx, w);

            _hitpointInfo.SetActive(true);
            yield return null;
        }

        public void OnHitpointInfoButtonPressed()
        {
            // Started by name so that the matching StopCoroutine by name on release can cancel it.
            StartCoroutine("DelayShowHitpointInfo");
        }

        public void OnHitpointInfoButtonReleased()
        {
            // Releasing before the delay ends stops the coroutine before the popup appears.
            _hitpointInfo.SetActive(false);
            StopCoroutine("DelayShowHitpointInfo");
        }

        void SetGeniuspointInfo(Player player)
        {
            _geniuspointInfoLabel.text = player.Geniuspoints.Current + "/" + player.Geniuspoints.Max;
         }
        /// <summary>
        /// Same delayed placement as DelayShowHitpointInfo, applied to the genius-point popup.
        /// </summary>
        IEnumerator DelayShowGeniuspointInfo()
        {
            yield return new WaitForSeconds(Game.Instance._settings._delayTimeForInfo);
        
            Game.Instance._guiInput = Game.GuiInputType.Clicked;

            UIWidget widget = _geniuspointInfo.GetComponent<UIWidget>();
            float w = 0.5f * widget.localSize.x;
            float x = widget.leftAnchor.target.transform.position.x;
            float fx = 0.7f - 0.4f * (x + 0.5f);
            widget.leftAnchor.Set(fx, -w);
            widget.rightAnchor.Set(fx, w);
            _geniuspointInfo.SetActive(true);
            yield return null;
        }

        public void OnGeniusPointInfoButtonPressed()
        {
            StartCoroutine("DelayShowGeniuspointInfo");
        }

        public void OnGeniusPointInfoButtonReleased()
        {
            _geniuspointInfo.SetActive(false);
            StopCoroutine("DelayShowGeniuspointInfo");
        }
    }
    
    [RequireComponent(typeof(UIProgressBar))]
    public class GuiPointBar : AbstractUpdateView
    {
        public UIProgressBar _pointsBar;
        public UILabel _pointsLabel;
        public UILabel _pointsLabelMax;
        
        /// <summary>
        /// Speed in points per second. At 5, a drop of 20 points takes 4 seconds to animate.
        /// </summary>
        public float _timeScale = 5f;

        private float _ptsFrom = 0f;
        private float _ptsTo = 0f;
        /// <summary>
        /// The reciprocal of Max, which turns points into the 0 to 1 bar value. It is 0 when Max is
        /// 0, so there is no division by zero.
        /// </summary>
        private float _ptsXaM = 0f;
        private int _ptsMax = 0;
        
        #region PROPERTIES

        private Adapter.Characters.DungeonCharacterAdapter GetPlayer
        {
            get { return Core.Game.Instance.GetFloorAdapter.GetPlayer; }
        }

        #endregion PROPERTIES
        
        #region UNITY
    
        // Use this for initialization
        void Start()
        {
        }
        #endregion UNITY

        public override void ResetView()
        {
            _ptsFrom = 0f;
            _ptsTo = 0f;
            _ptsXaM = 0f;
            _ptsMax = 0;
            UpdatePointsBar(0f);
        }

        /// <summary>
        /// Starts the display at 0, so the bar counts up to Current over the following frames. For
        /// example, Current 40 at speed 5 fills in 8 seconds.
        /// </summary>
        public void Reset(MathExtension.ValueClampMax value)
        {
            _ptsFrom = 0f;
            _ptsTo = value.Current;
            _ptsXaM = value.Max == 0 ? 0f : 1 / (float)value.Max;
            _ptsMax = value.Max;
            UpdatePointsBar(0f);
        }

        /// <summary>
        /// Draws nothing itself. It sets the start to the previous value and lets Update animate.
        /// For example, with Current 30 and changed -10, the bar runs from 40 down to 30.
        /// </summary>
        public void OnPointsChanged(MathExtension.ValueClampMax value, int delta, int changed)
        {
            if (changed == 0)
            {
                return;
            }

            _ptsFrom = value.Current - changed;
            _ptsTo = value.Current;
            _ptsXaM = value.Max == 0 ? 0f : 1 / (float)value.Max;
            _ptsMax = value.Max;
        }

        /// <summary>
        /// Moves the display dt points toward the target and clamps it there, so it never
        /// overshoots. From 38.5 toward 30 with dt 10, it lands on 30.
        /// </summary>
        private void UpdatePointsBar(float dt)
        {
            bool forward = _ptsFrom < _ptsTo;
            
            if (forward == true)
            {
                _ptsFrom += dt;
                if (_ptsFrom > _ptsTo)
                {
                    _ptsFrom = _ptsTo;
                }
            } else
            {
                _ptsFrom -= dt;
                if (_ptsFrom < _ptsTo)
                {
                    _ptsFrom = _ptsTo;
                }
            }
            
            _pointsBar.value = _ptsFrom * _ptsXaM;
            // The label shows the displayed value truncated toward zero.
            _pointsLabel.text = ((int)_ptsFrom).ToString();
            _pointsLabelMax.text = _ptsMax.ToString();
        }
    
        // Update is called once per frame
        void Update()
        {
            // Exact equality works here because UpdatePointsBar snaps the value onto the target.
            if (_ptsFrom != _ptsTo)
            {
                UpdatePointsBar(_timeScale * Time.deltaTime);
            }
        }
    }
}
