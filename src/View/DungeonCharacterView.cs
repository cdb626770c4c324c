/*
 * Presents one dungeon character in the scene. It triggers Animator states for walking, attacks,
 * hits, death and other actions, and tweens the model's position and facing on the dungeon floor.
 * It owns a floating heart bar, plays lose-hitpoint effects, and shows or hides an optional
 * tweeting-stars object. Actions go through SetAndPlayAnimation, which records the current state;
 * while that state is freeze, orientation changes, steals, attacks, blocks and hits are ignored.
 * Damage arrives in batches through AnimUpdateHealthStatus and is played back one point per 0.1 s
 * in Update, which draws on the heart bar built by CreateHealthStatus.
 */
using UnityEngine;
using Core;

using View.VisualEffects;
using Adapter.Characters;

namespace View
{
    namespace Characters
    {
        /// <summary>
        /// The model is expected as child 0 of this transform: orientation tweens rotate that
        /// child, and at death every other child, the heart bar included, is faded while child 0
        /// keeps animating.
        /// </summary>
        public class DungeonCharacterView : MonoBehaviour
        {
            // parameters to display
            private const float MaxTimeToShowTweetingStars = 1.0f; // [s]
            /// <summary>
            /// Time before the end of the death clip at which the defeat effect starts. Without an
            /// Animator it is also the whole time until the object is destroyed.
            /// </summary>
            private const float FullyCoveredByDeathGhostCloud = 0.09f;//[s];
            /// <summary>
            /// Interval between two single lose-hitpoint effects played back in Update.
            /// </summary>
            private const float TimeBetweenLosePointEffects = 0.1f;//[s];

            /// <summary>
            /// Trigger names in the Animator controller. Each one is hashed once below, and
            /// SetTrigger receives the hash instead of the string.
            /// </summary>
            private static string STR_ATTACK = "attack";
            private static string STR_ATTACKDIST = "attack.distance";
            private static string STR_BLOCK = "block";
            private static string STR_DEATH = "death";
            private static string STR_FREEZE = "freeze";
            private static string STR_HIT = "hit";
            private static string STR_IDLE = "idle";
            private static string STR_IDLEDANGER = "idle.danger";
            private static string STR_MAGIC = "magic";
            private static string STR_WALKRIGHT = "walk.right";
            private static string STR_WALKLEFT = "walk.left";

            private static int ID_ATTACK = Animator.StringToHash(STR_ATTACK);
            private static int ID_ATTACKDIST = Animator.StringToHash(STR_ATTACKDIST);
            private static int ID_BLOCK = Animator.StringToHash(STR_BLOCK);
            private static int ID_DEATH = Animator.StringToHash(STR_DEATH);
            private static int ID_FREEZE = Animator.StringToHash(STR_FREEZE);
            private static int ID_HIT = Animator.StringToHash(STR_HIT);
            private static int ID_IDLE = Animator.StringToHash(STR_IDLE);
            private static int ID_IDLEDANGER = Animator.StringToHash(STR_IDLEDANGER);
            private static int ID_MAGIC = Animator.StringToHash(STR_MAGIC);
            private static int ID_WALKRIGHT = Animator.StringToHash(STR_WALKRIGHT);
            private static int ID_WALKLEFT = Animator.StringToHash(STR_WALKLEFT);

            /// <summary>
            /// Starts frozen, so the guarded actions do nothing until some other state is played or
            /// HasNoAnimation moves it to idle.
            /// </summary>
            private int _currentAnimation = ID_FREEZE;
            /// <summary>
            /// Flips on every step; starting at left makes the first walk use the right trigger.
            /// </summary>
            private int _lastWalk = ID_WALKLEFT;
            public bool _isPlayer;
            public Animator _animator;
            public float _playAttackTime;
            protected HealthStatusView _healthStatusView;
            public bool _hasHealth = true;

            public int CurrentAnimation { get { return _currentAnimation; } }

            /// <summary>
            /// Only when no Animator is assigned, moves the initial freeze state to idle so the
            /// guarded actions run. With an Animator this does nothing.
            /// </summary>
            public void HasNoAnimation()
            {
                if (_animator == null)
                    _currentAnimation = ID_IDLE;
            }

            /// <summary>
            /// Records value as the current state even without an Animator. The trigger is skipped
            /// only when the same walk direction is asked for while that walk is already current,
            /// so a continued walk does not restart its clip.
            /// </summary>
            void SetAndPlayAnimation(int value)
            {
                if (_animator != null)
                {
                    if (value != ID_WALKRIGHT || _currentAnimation != ID_WALKRIGHT)
                    {
                        if (value != ID_WALKLEFT || _currentAnimation != ID_WALKLEFT)
                        {
                            _animator.SetTrigger(value);
                        }
                    }
                }
                _currentAnimation = value;
            }

            public HealthStatusView GetHealthStatusView { get { return _healthStatusView; } }

            protected Transform _characterTransform;
            protected WeaponAttachment[] _weaponAttachments;
            
            public WeaponAttachment[] GetWeaponAttachments { get { return _weaponAttachments; } }

            void Awake()
            {
                // Collected once at Awake from this object and its active children; attachments
                // added later are not picked up.
                _weaponAttachments = GetComponentsInChildren<WeaponAttachment>();
            }

            protected Quaternion _baseRotationSlimySlugHack;
            protected bool _baseRotationApplySlimySlugHack = false;

            /// <summary>
            /// Stores the starting local rotation of the given transform. When it is not identity,
            /// later orientation tweens combine the yaw with it instead of replacing it.
            /// </summary>
            public void SetCharacterTransform(Transform character)
            {
                _characterTransform = character;
                _baseRotationSlimySlugHack = _characterTransform.localRotation;
                _baseRotationApplySlimySlugHack = (_baseRotationSlimySlugHack != Quaternion.identity);
            }

            /// <summary>
            /// Tweens child 0 to a yaw of angle degrees around Y, over 0.05 s when immediate and
            /// 0.1 s otherwise. Ignored while frozen.
            /// </summary>
            public void SetOrientation(float angle, bool immediate)
            {
                if (_currentAnimation == ID_FREEZE)
                    return;
                float time = (immediate) ? 0.05f : 0.1f;
                if (_baseRotationApplySlimySlugHack)
                    Go.to(transform.GetChild(0), time, new GoTweenConfig().localRotation(_baseRotationSlimySlugHack * Quaternion.Euler(0, angle, 0), false));
                else
                    Go.to(transform.GetChild(0), time, new GoTweenConfig().localRotation(Quaternion.Euler(0, angle,  0), false));
            }

            /// <summary>
            /// Sets the yaw at once, with no tween, without the stored base rotation and regardless
            /// of the freeze state.
            /// </summary>
            public void SetInitialOrientation(float angle)
            {
                transform.GetChild(0).localRotation = Quaternion.Euler(0, angle, 0);
            }

            /// <summary>
            /// Places the character on the grid cell at once, using the floor height there as its
            /// Y.
            /// </summary>
            public void SetInitialPosition(MathExtension.int2 position)
            {
                float y = Core.Game.Instance.GetDungeonFloor.GetFloorHeightAtPosition(position);
                transform.localPosition = ModelToView.GetVector3(position, y); //instant
            }

            /// <summary>
            /// Unlike the other actions, moving still runs while frozen; it only logs a warning.
            /// </summary>
            public void SetPosition(MathExtension.int2 position, Events.VoidVoidDelegate onComplete)
            {
                if (_currentAnimation == ID_FREEZE)
                    Debug.LogWarning(name + " is frozen!");
                GoWalking(position, onComplete);
            }

            /// <summary>
            /// Each call flips between the left and right walk triggers, then tweens to the cell's
            /// floor position in 0.1 s.
            /// </summary>
            void GoWalking(MathExtension.int2 position, Events.VoidVoidDelegate onComplete)
            {
                _lastWalk = (_lastWalk == ID_WALKLEFT) ? ID_WALKRIGHT : ID_WALKLEFT;
                this.SetAndPlayAnimation(_lastWalk);
                float height = Core.Game.Instance.GetDungeonFloor.GetFloorHeightAtPosition(position);
                Go.to(transform, 0.1f, new GoTweenConfig()
                    .localPosition(ModelToView.GetVector3(position, height), false)
                    .onComplete(x =>
                    {
                        // The state becomes idle directly, without firing the idle trigger, and
                        // only then is the caller's callback run.
                        _currentAnimation = ID_IDLE; onComplete();
                    }));
            }

            public void PlaySteal()
            {
                if (_currentAnimation == ID_FREEZE)
                    return;
                this.SetAndPlayAnimation(ID_ATTACK);
                // An empty 0.3 s tween on the transform acts as a timer for the sound.
                Go.to(transform, 0.3f, new GoTweenConfig().onComplete(x => { MasterAudio.PlaySound("DungeonSkillFreeze"); }));
            }

            public void PlayAttack(bool distance)
            {
                if (_currentAnimation == ID_FREEZE)
                    return;
                this.SetAndPlayAnimation(distance ? ID_ATTACKDIST : ID_ATTACK); // this is the instant attack from within the monster
            }

            public void PlayIdle()
            {
                this.SetAndPlayAnimation(ID_IDLE);
            }

            public void PlayIdleDanger()
            {
                this.SetAndPlayAnimation(ID_IDLEDANGER);
            }

            public void PlayBlock()
            {
                if (_currentAnimation == ID_FREEZE)
                    return;
                this.SetAndPlayAnimation(ID_BLOCK);
            }
            
            public void PlayHit()
            {
                if (_currentAnimation == ID_FREEZE)
                    return;
                this.SetAndPlayAnimation(ID_HIT);
                this.ShowTweetingStars();
                // In combat the stars are hidden by a timer. Outside combat, and only when there
                // are stars, this view is passed to the explore state instead.
                if (GameState.GameStateStack.State.Explore.IsPlayerInCombat())
                {
                    // Stars last the hit clip length, at most MaxTimeToShowTweetingStars; e.g. a
                    // 2.5 s clip gives 1 s. Without an Animator they last the whole time.
                    var len = MaxTimeToShowTweetingStars;
                    if (_animator != null)
                    {
                        var ani = _animator.GetCurrentAnimatorStateInfo(0);
                        len = Mathf.Min(MaxTimeToShowTweetingStars, ani.length);
                    }
                    // The tween on this component sets no properties; it only delays
                    // HideTweetingStars by len seconds.
                    Go.to(this, len, new GoTweenConfig().onComplete(x => { HideTweetingStars(); }));
                }
                else if (_tweetingStars != null)
                    GameState.GameStateStack.State.Explore.AddCharacterViewTweetingStars(this);
            }

            /// <summary>
            /// Entering freeze is never blocked. From then on it blocks the guarded actions until
            /// another state is played.
            /// </summary>
            public void PlayFreeze()
            {
                this.SetAndPlayAnimation(ID_FREEZE);
            }

            public void PlayMagic()
            {
                this.SetAndPlayAnimation(ID_MAGIC); 
            }

            /// <summary>
            /// Death is not blocked by freeze. Destruction is timed from the death clip length,
            /// which is read 0.05 s after the trigger fires.
            /// </summary>
            public void PlayDie(DungeonCharacterAdapter self)
            {
                this.SetAndPlayAnimation(ID_DEATH);
                // Short delay so the Animator reports the death state when its length is read.
                // Without an Animator there is no clip: the defeat effect starts at once.
                Go.to(transform, 0.05f, new GoTweenConfig().onComplete(x =>
                {
                    // Starts fading the heart bar and the other non-model children while the death
                    // clip plays.
                    this.FadeOutHealthStatus();
                    float length = FullyCoveredByDeathGhostCloud;
                    if (_animator != null)
                    {
                        var ani = _animator.GetCurrentAnimatorStateInfo(0);
                        length = ani.length;
                    }
                    this.DestroySelf(self, length);
                }));
            }

            /// <summary>
            /// time is the clip length. The Defeated effect and sound fire at time minus
            /// FullyCoveredByDeathGhostCloud, and the object is destroyed at time; for a 1.2 s clip
            /// that is 1.11 s and 1.2 s. The stars are hidden first and their reference cleared, so
            /// the star methods do nothing afterwards.
            /// </summary>
            void DestroySelf(DungeonCharacterAdapter self, float time)
            {
                HideTweetingStars();
                _tweetingStars = null;
                Go.to(transform, time - FullyCoveredByDeathGhostCloud, new GoTweenConfig().onComplete(x =>
                {
                    // The pooled Defeated effect is started for the adapter passed in, not for
                    // this view.
                    Game.Instance._visualEffectPool.StartVisualEffect("Defeated", self, null, null, null);
                    MasterAudio.PlaySound("MonsterDeath");
                }));
                GameObject.Destroy(this.gameObject, time);
            }

            public bool isEnabled
            {
                get { return this.gameObject.activeSelf; }
            }

            /// <summary>
            /// Toggles the whole object and also sets the heart bar renderer's flag, so the bar
            /// matches enabled once the object is active again.
            /// </summary>
            public void EnableRenderer(bool enabled)
            {
                this.gameObject.SetActive(enabled);
                if (_healthStatusView != null)
                    _healthStatusView.renderer.enabled = enabled;
            }

            /// <summary>
            /// Needs CreateHealthStatus to have run; the bar starts inactive, so it stays hidden
            /// until this is called.
            /// </summary>
            public void ShowHealthStatus()
            {
                _healthStatusView.gameObject.SetActive(true);
            }

            public void HideHealthStatus()
            {
                _healthStatusView.gameObject.SetActive(false);
            }

            /// <summary>
            /// Builds the heart bar only once; later calls keep the existing bar and ignore the new
            /// maximum. The copy is parented here, so it fades with the other non-model children at
            /// death.
            /// </summary>
            public void CreateHealthStatus(GameObject refStatusBar, int maxHitpoints)
            {
                if (_healthStatusView != null)
                    return;
                GameObject node = (GameObject)Instantiate(refStatusBar);
                node.transform.parent = transform;
                _healthStatusView = node.AddComponent<HealthStatusView>();
                _healthStatusView.CreateHealthStatus(maxHitpoints);
            }

            void FadeOutHealthStatus()
            {
                // all children except for the mainBody can disappear (mainBody is still in animation)
                Transform t = this.transform;
                for (int i = 1; i < t.childCount; i++)
                    t.GetChild(i).gameObject.AddComponent<FadeOutAlphaBlend>();
            }



            private bool _healthByThree;
            private int _currentHitpoints;
            /// <summary>
            /// Damage still to be shown, negative while points are waiting. AnimUpdateHealthStatus
            /// adds to it and Update counts it back up to zero.
            /// </summary>
            private int _damage;
            /// <summary>
            /// Seconds since the last lose-point effect.
            /// </summary>
            private float _t;

            /// <param name="damage">negative when lost damage!</param>
            internal void AnimUpdateHealthStatus(int currentHitpoints, int damage, bool healthByThree)
            {
                // Damage accumulates. With current 5 and two calls of -2 and -3, five effects are
                // queued, and the bar then shows 9, 8, 7, 6 and 5 at 0.1 s steps.
                _currentHitpoints = currentHitpoints;
                _damage += damage;
                _healthByThree = healthByThree;
            }

            void Update()
            {
                // Only pending losses are played back; a zero or positive pending value does
                // nothing here.
                if (_damage < 0)
                {
                    _t += Time.deltaTime;
                    if (_t >= TimeBetweenLosePointEffects)
                    {
                        _t = 0;
                        _damage++;
                        LoseHitpoint f;
                        if (_isPlayer)
                            f = (LoseHitpoint)Game.Instance._visualEffectPool.GetVisualEffect("LoseHPPlayer");
                        else
                        {
                            // For non-player characters the texture offset's Y is 0.25, plus 0.25
                            // times the shown hitpoints mod 3 when healthByThree is set. For
                            // example, 7 shown gives 0.25 + 0.25 * 1 = 0.5.
                            float v = 0.25f;
                            if (_healthByThree)
                                v += 0.25f * ((_currentHitpoints - _damage) % 3);
                            f = (LoseHitpoint)Game.Instance._visualEffectPool.GetVisualEffect("LoseHPBeast");
                            f.renderer.material.mainTextureOffset = new Vector2(1, v);
                        }

                        // Each effect comes from the shared pool, is placed at the character's
                        // world position and started. The bar is then redrawn with the points not
                        // yet played back.
                        f.InitEffect(this.transform.position);
                        f.StartEffect();
                        GetHealthStatusView.UpdateHealthStatus(_currentHitpoints - _damage);
                    }
                }
            }


            /// <summary>
            /// Set by FindTweetingStarsHook. While it is null, every star method does nothing.
            /// </summary>
            protected GameObject _tweetingStars = null;

            /// <summary>
            /// Show tweeting stars over head of this character.
            /// </summary>
            public void ShowTweetingStars()
            {
                // The stars' child count serves as the attached flag: the stars are attached and
                // shown only when they have no children, and HideTweetingStars detaches them only
                // when they have some.
                if (_tweetingStars != null)
                {
                    if (_tweetingStars.transform.childCount == 0)
                    {
                        // attach
                        Game.Instance.AttachTweetingStart(_tweetingStars);
                        _tweetingStars.SetActive(true);
                    }
                }
            }

            public void HideTweetingStars()
            {
                if (_tweetingStars != null)
                {
                    if (_tweetingStars.transform.childCount != 0)
                    {
                        // dettach
                        Game.Instance.DetachTweetingStars(_tweetingStars);
                        _tweetingStars.SetActive(false);
                    }
                }
            }

            /// <summary>
            /// The character gets impatient and the conversation takes too long. Stop it now.
            /// </summary>
            public void TimeCheckout()
            {
                // When the stars have children, hides them after 0.5 s, using an empty tween as a
                // timer.
                if (_tweetingStars != null)
                {
                    if (_tweetingStars.transform.childCount != 0)
                    {
                        Go.to(this.transform, 0.5f, new GoTweenConfig().onComplete(x => HideTweetingStars()));
                    }
                }
            }

            /// <summary>
            /// Takes the first Rotate component found, inactive children included, and deactivates
            /// its object so the stars start hidden. If there is none, the current reference is
            /// kept.
            /// </summary>
            public void FindTweetingStarsHook()
            {
                // brute force: the first rotating child holds the stars
                Rotate[] rotates = this.gameObject.GetComponentsInChildren<Rotate>(true);
                if (rotates.Length > 0)
                {
                    _tweetingStars = rotates[0].gameObject;
                    _tweetingStars.SetActive(false);
                }
            }

        }

    }
}
