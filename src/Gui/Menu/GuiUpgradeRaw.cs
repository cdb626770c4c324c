/*
 * Offers the player up to three randomly drawn upgrades, then flies the chosen upgrade's icon to
 * where it takes effect before applying it. SetUpgradeChoices filters the available upgrades by
 * the boss-floor flags and by whether each can be applied or upgraded for the player, then fills
 * the button widgets cached in Awake. ResetView hides the animation parts and fades the panel in.
 * A button press starts a coroutine that picks a target position, runs an eased flight whose
 * length scales with distance, applies the upgrade and pops the game state. Go tweens started here
 * are kept in _tweens so OnDisable can remove them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gui.Bar;
using GameState;
using Core;
using Model.RPG.Characters;
using Model.RPG.Characters.Upgrades;
using Model.RPG.Characters.Skills;
using Gui.Combat;
using View.VisualEffects;

namespace Gui.Menu
{
    public class GuiUpgradeRaw : AbstractGuiPanel
    {
        public const int NUM_UPGRADE_CHOICES = 3;

        /// <summary>
        /// Awake and SetUpgradeChoices assume each button's children come in a fixed order: labels
        /// 0 to 3 are header, upgrade tag, description and stats, and sprite 1 is the icon.
        /// SetUpgradeChoices indexes this array up to NUM_UPGRADE_CHOICES, so it needs at least
        /// that many entries.
        /// </summary>
        public UIButton[] _upgradeButtons;
        public GuiStepProgressBar _healthBar;
        public GuiStepProgressBar _geniusBar;
        public UISprite _playerSprite;
        public GameObject _animShiny;
        public UISprite _animSprite;
        public UISprite _animBackground;

		public float _fadeInTime = 1.0f;
		public float _fadeInDelay = 0.5f;
		public float _fadeOutTime = 1.0f;
        public float _animationDuration = 1.0f;
        /// <summary>
        /// Flight duration after scaling by the start-to-end distance. UpgradeAnimationStop jumps
        /// _t straight to this value.
        /// </summary>
        private float _durationDistBalanced = 0.0f;
        private GuiDungeonSkills _dungeonSkillPanel = null;
        private GuiQuizSkills _questionSkillPanel = null;

        public AbstractGameState _exploreGameState;
        public Player _player;

        /// <summary>
        /// Pairs an upgrade with how it will be used. apply true calls Apply for something new;
        /// false calls DoUpgrade to improve what the player already has.
        /// </summary>
        private class UpgradeChoice
        {
            public Upgrade upgrade = null;
            public bool apply = true;
        }

        private List<UpgradeChoice> _possibleUpgrades = new List<UpgradeChoice>();
        /// <summary>
        /// Rebuilt by each SetUpgradeChoices call, and read through UIButton.current when a press
        /// starts the animation.
        /// </summary>
        private Dictionary<UIButton, UpgradeChoice> _upgradeChoices = new Dictionary<UIButton, UpgradeChoice>();

        private UILabel[] _upgradeHeader;
        private UILabel[] _upgradeIsUpgrade;
        private UILabel[] _upgradeDescr;
        private UILabel[] _upgradeStats;
        private UISprite[] _upgradeIcons;
        private Dictionary<UIButton, int> _buttonIndex = new Dictionary<UIButton, int>();

        private UpgradeChoice _selectedUpgrade = null;
        private Vector3 _animStartPos = Vector3.zero;
        private Vector3 _animEndPos = Vector3.zero;
        private enum EUpgradeState { Run, ScaleDown, Upgrade, Finish }
        private float _t = 0.0f;
        /// <summary>
        /// Counts skips that shortened the animation. Each of the first two skips multiplies
        /// _animationDuration by 0.75, so 1.0 becomes 0.75 and then 0.5625; later skips leave it
        /// unchanged.
        /// </summary>
        private int _supressAnimation = 0;
        private ViewFollowGameObject _animShinyVFX = null;
        private TweenAlpha _animSpriteAlpha = null;

        private List<GoTween> _tweens = new List<GoTween>();

        void Awake()
        {
            _animSpriteAlpha = _animSprite.GetComponent<TweenAlpha>();

            int numChoices = _upgradeButtons.Length;
            _upgradeHeader = new UILabel[numChoices];
            _upgradeIsUpgrade = new UILabel[numChoices];
            _upgradeIcons = new UISprite[numChoices];
            _upgradeDescr = new UILabel[numChoices];
            _upgradeStats = new UILabel[numChoices];

            for (int i = 0; i < numChoices; ++i) 
			{
                UIButton button = _upgradeButtons[i];
                // The fixed indices below depend on the child order under each button; sprite
                // index 0 is never used as the icon.
                UILabel[] labels = button.GetComponentsInChildren<UILabel>();
                UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
                _upgradeHeader[i] = labels[0];
                _upgradeIsUpgrade[i] = labels[1];
                _upgradeIcons[i] = sprites[1];
                _upgradeDescr[i] = labels[2];
                _upgradeStats[i] = labels[3];
                _buttonIndex.Add(button, i);
            }
        }

        // Use this for initialization
        void Start()
        {
            // NOTE to self: start is called after awake. Because of the instantiation of the shiny bits
            // 		if awake is used. The shinibits parent is set to be disabled until the player upgrades.
            //		But This does not disable the shinyvfx objects. This VFX object singleton cannot manage itself if it is disabled
            //		before its awake. After the particle system start, we can modify refs. 
            _animShinyVFX = _animShiny.GetComponent<ViewFollowGameObject>();
            if (_animShinyVFX != null)
            {
                _animShinyVFX.InitParticles();
            }
        }

        void OnDisable()
        {
            // Removing pending tweens keeps their onComplete callbacks, such as the one that
            // advances the upgrade state or hides the animation parts, from running after the
            // panel is disabled.
            foreach (GoTween tween in _tweens)
            {
                Go.removeTween(tween);
            }
            _tweens.Clear();
        }

        public bool SetUpgradeChoices()
        {
            bool isBossRoom = Game.Instance.CurrentFloorSettings.IsBossRoom;

            _possibleUpgrades.Clear();
            foreach (Upgrade upgrade in MasterManager.Upgrades.AvailableUpgrades)
            {
                // On a boss floor, an upgrade is skipped unless it has one of the two boss flags.
                // Off a boss floor, only boss-only upgrades are skipped.
                if (((isBossRoom) && ((!upgrade._availableOnBossFloorOnly) && (!upgrade._availableOnBossFloorToo))) || 
                    ((!isBossRoom) && (upgrade._availableOnBossFloorOnly)))
                {
                    continue;
                }

                UpgradeChoice upgradeChoice = new UpgradeChoice();
                upgradeChoice.upgrade = upgrade;
                // An upgrade is offered as new when it can be applied, even if it could also be
                // upgraded. An upgrade that allows neither is dropped.
                bool canApply = upgrade.CanApply(_player);
                if (canApply || upgrade.CanUpgrade(_player))
                {
                    upgradeChoice.apply = canApply;
                    _possibleUpgrades.Add(upgradeChoice);
                }
            }

            _upgradeChoices.Clear();
            for (int i = 0; i < NUM_UPGRADE_CHOICES; ++i)
            {
                if (_possibleUpgrades.Count > 0)
                {
                    // Range with int arguments excludes the upper bound. The pick is removed
                    // further down, so one upgrade never fills two buttons. Buttons left after the
                    // pool runs dry are hidden.
                    int choice = UnityEngine.Random.Range(0, _possibleUpgrades.Count);
                    UpgradeChoice upgradeChoice = _possibleUpgrades[choice];
                    _upgradeChoices.Add(_upgradeButtons[i], upgradeChoice);

                    _upgradeHeader[i].text = upgradeChoice.upgrade.Type;
                    _upgradeIsUpgrade[i].text = upgradeChoice.apply ? string.Empty : "Upgrade";
                    _upgradeDescr[i].text = upgradeChoice.upgrade.Description;
                    // Passes !apply so the skill can format its stats as an improvement rather
                    // than as a new skill.
                    _upgradeStats[i].text = (upgradeChoice.upgrade.Skill == null) ? string.Empty : upgradeChoice.upgrade.Skill.UpgradeInfoString(!upgradeChoice.apply);

                    string assetName = string.Empty;
                    // Icon fallback order: the upgrade's own asset, then its skill's asset, then
                    // the "Empty" sprite.
                    if (upgradeChoice.upgrade.AssetName != string.Empty)
                    {
                        assetName = upgradeChoice.upgrade.AssetName;
                    }
                    else if (upgradeChoice.upgrade.Skill != null)
                    {
                        assetName = upgradeChoice.upgrade.Skill.AssetName;
                    }
                    else
                    {
                        assetName = "Empty";
                    }
                    _upgradeIcons[i].spriteName = assetName;

                    _possibleUpgrades.RemoveAt(choice);
                    _upgradeButtons[i].gameObject.SetActive(true);
                }
                else
                {
                    _upgradeButtons[i].gameObject.SetActive(false);
                }
            }

            // False when nothing could be offered, which every button being hidden also shows.
            return _upgradeChoices.Count > 0;
        }

        public override void ResetView()
        {
            _dungeonSkillPanel = Game.Instance._skillPanelControl._dungeonSkills;
            _questionSkillPanel = Game.Instance._skillPanelControl._questionSkills;

            _selectedUpgrade = null;
            ShowAnimationParts(false);
            Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(false);
            // Starts fully transparent; FadeInCoroutine waits _fadeInDelay before raising alpha.
            _uiPanel.alpha = 0.0f;
			StartCoroutine(FadeInCoroutine());
        }

        private void ShowAnimationParts(bool show)
        {
            _animShiny.SetActive(show);
            // Both the shiny object and its parent are toggled, and likewise the sprite and its
            // parent, so either level can hide them.
            _animShiny.transform.parent.gameObject.SetActive(show);
            _animSprite.transform.parent.gameObject.SetActive(show);
            _animSprite.transform.gameObject.SetActive(show);
            // Undoes the half-size scale left by the hide tween in ShowAnimation.
            _animSprite.transform.localScale = Vector3.one;
            _animBackground.gameObject.SetActive(show);
            if (show)
            {
                FadeOutAlpha(false);
            }
        }

        private void FadeOutAlpha(bool fadeout)
        {
            if (fadeout)
            {
                _animSpriteAlpha.duration = _fadeOutTime;
                _animSpriteAlpha.enabled = true;
                // Rewinding before PlayForward makes every fade-out start from full opacity.
                _animSpriteAlpha.ResetToBeginning();
                _animSpriteAlpha.PlayForward();
            }
            else
            {
                _animSpriteAlpha.enabled = false;
                // With the tween disabled, the icon is pinned at full opacity while it is shown.
                _animSpriteAlpha.value = 1.0f;
            }
        }

        private void ShowAnimation(bool show)
        {
            if (_animShinyVFX != null) 
			{
				// need this at the end of the level to disable the particles properly spawned before
				_animShinyVFX.SetParticleLoops(show);
			}

			if (show)
            {
                ShowAnimationParts(show);
            }
            else
            {
                FadeOutAlpha(true);
                // Hiding fades and halves the icon over _fadeOutTime. The parts are switched off
                // and the skill panel flipped back only when that tween completes, so the fade
                // stays visible.
                _tweens.Add(Go.to(_animSprite.transform, _fadeOutTime, new GoTweenConfig().scale(0.5f*Vector3.one, false).onComplete(x => { ShowAnimationParts(show); Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(false); })));
            }
        }

        public void UpgradeAnimationStop()
        {
            // Setting _t to the full duration makes the next coroutine frame clamp progress to 1
            // and enter ScaleDown.
            _t = _durationDistBalanced;

            if (_supressAnimation < 2)
            {
                ++_supressAnimation;
                _animationDuration *= 0.75f;
            }
        }

        private void UpgradeAnimationFinished()
        {
            ShowAnimation(false);
            Game.Instance.OnBackPressedPopState();
        }

		System.Collections.IEnumerator FadeInCoroutine()
		{
			yield return new WaitForSeconds(_fadeInDelay);
			while(_uiPanel.alpha < 1.0f) 
			{
				// With _fadeInTime 1.0, alpha rises by about 1 per second. The last step can carry
				// it a little past 1, which ends the loop.
				_uiPanel.alpha += Time.deltaTime / _fadeInTime;
				yield return new WaitForEndOfFrame();
			}
			yield return null;
		}

        System.Collections.IEnumerator UpgradeAnimationCoroutine()
        {
            // A coroutine runs synchronously up to its first yield, so this read of
            // UIButton.current still happens inside the button's press callback.
            _selectedUpgrade = _upgradeChoices[UIButton.current];
            AbstractSkill skill = _selectedUpgrade.upgrade.Skill;
            bool canApply = false;
            bool isDungeonSkill = false;
            if (skill != null)
            {
                canApply = _selectedUpgrade.apply;
                isDungeonSkill = (skill is DungeonSkill);
                Game.Instance._skillPanelControl.FlipToQuestionSkillPanel(!isDungeonSkill);
                GuiDungeonSkills skillPanel = isDungeonSkill ? _dungeonSkillPanel : _questionSkillPanel;
                // A new skill flies to the panel's next free slot; an upgrade flies to the slot of
                // the skill it improves.
                _animEndPos = canApply ? skillPanel.GetNextPosition() : skillPanel.GetPositionOfSkill(skill.AssetName);
                // When the player has enough genius points for the skill, the target is shifted by
                // the panel's _adjustButtonPress offset.
                if (skill.GetGPCost <= _player.Geniuspoints.Current)
                {
                    _animEndPos += GuiDungeonSkills._adjustButtonPress;
                }
            }
            else
            {
                // Upgrades without a skill pick their target from the asset name. A "Hp" or "Gp"
                // suffix picks the health or genius bar, and an "Upgrade_Fill" prefix aims at that
                // bar's center instead of its next step. Any other name flies to the player
                // sprite.
                bool fill = _selectedUpgrade.upgrade.AssetName.StartsWith("Upgrade_Fill");
                if (_selectedUpgrade.upgrade.AssetName.EndsWith("Hp"))
                {
                    _animEndPos = fill ? _healthBar.GetCenterPosition() : _healthBar.GetNextPosition();
                }
                else if (_selectedUpgrade.upgrade.AssetName.EndsWith("Gp"))
                {
                    _animEndPos = fill ? _geniusBar.GetCenterPosition() : _geniusBar.GetNextPosition();
                }
                else
                {
                    _animEndPos = _playerSprite.transform.position;
                }
            }

            UISprite skillSprite = _upgradeIcons[_buttonIndex[UIButton.current]];
            _animSprite.spriteName = skillSprite.spriteName;
            _animSprite.transform.position = skillSprite.transform.position;

            ShowAnimation(true);
            
            _animStartPos = skillSprite.transform.position;

            // Waits one frame after the parts are shown before the flight starts.
            yield return new WaitForEndOfFrame();

            EUpgradeState state = EUpgradeState.Run;

            _durationDistBalanced = _animationDuration;
            float len = (_animStartPos - _animEndPos).magnitude;
            
            if (len > 0.0f) 
			{
				// The duration grows with distance: 2 units at _animationDuration 1.0 gives 2
				// seconds. Zero distance keeps the base duration instead of a zero divisor.
				_durationDistBalanced = len * _animationDuration;
			}

            _t = 0.0f;
            while (state != EUpgradeState.Finish)
            {
                _t += Time.deltaTime;
                // Progress runs 0..1 over the distance-scaled duration; UpgradeAnimationStop sets
                // _t to that duration, which ends the run.
                float t_01 = Mathf.Clamp01(_t / (_durationDistBalanced));
                // Cosine ease-in-out: t_01 0.25 gives about 0.146, 0.5 gives 0.5, and 1 gives 1.
                float t_cos = 0.5f*(1 - Mathf.Cos( UnityEngine.Mathf.PI * t_01 ));
                float t_ease = t_cos;
                _animSprite.transform.position = Vector3.Lerp(_animStartPos, _animEndPos, t_ease);
                // The panel fades out as the icon travels: the ease goes from 0 to 1, and cos of 0
                // to π/2 goes from 1 to 0.
                _uiPanel.alpha = Mathf.Lerp(0.0f, 1.0f, Mathf.Cos(t_ease*Mathf.PI*0.5f));

                if ((state == EUpgradeState.Run) && (_t >= _durationDistBalanced))
                {
                    state = EUpgradeState.ScaleDown;
                    // This tween animates no property; it only waits 0.1 × _fadeOutTime. Its
                    // onComplete moves the captured local state to Upgrade while the loop keeps
                    // running.
                    _tweens.Add(Go.to( _animSprite.transform, 0.1f*_fadeOutTime, new GoTweenConfig().onComplete(x => state = EUpgradeState.Upgrade)));
                }
                if (state == EUpgradeState.Upgrade)
                {
                    // State is set to Finish first, so the upgrade is applied exactly once and the
                    // loop then exits.
                    state = EUpgradeState.Finish;
                    UpgradeChoice upgrade = _selectedUpgrade;
                    if (upgrade.apply)
                    {
                        upgrade.upgrade.Apply(_player);
                    }
                    else
                    {
                        upgrade.upgrade.DoUpgrade(_player);
                    }
                    if (skill != null)
                    {
                        GuiDungeonSkills skillPanel = isDungeonSkill ? _dungeonSkillPanel : _questionSkillPanel;
                        // Redraws the skill panel so it shows the new or improved skill.
                        skillPanel.ResetView();
                    }
                }

                yield return new WaitForEndOfFrame();
            }
			
			UpgradeAnimationFinished();
			yield return null;
        }

        public void OnUpgradeButtonPressed()
        {
            StartCoroutine(UpgradeAnimationCoroutine());
        }
    }
}
