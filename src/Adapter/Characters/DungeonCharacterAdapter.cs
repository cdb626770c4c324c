/*
 * Connects one dungeon character model to its on-screen view. It builds the view, subscribes to
 * the model's events and turns each event into animation, movement, rotation, health-bar and
 * visual-effect work on that view. The model's `_age` controls rendering. Age 0 hides the view.
 * Age 1 is the first visible round, which sets up the idle pose, sleep overlay and star hook. Each
 * round start stops tracked effects and refreshes visibility. Effects started for the character
 * are tracked by name in a dictionary, so they can be stopped together on removal or on the next
 * round.
 */
using System.Collections.Generic;
using Core;
using Model;
using Model.Dungeon;
using Model.RPG.Characters;
using Model.RPG.Items;
using UnityEngine;
using View.VisualEffects;
using View;
using Adapter.Floors;
using View.Characters;
using View.Dungeon;

namespace Adapter.Characters
{
	/// <summary>
	/// Subclasses can use the protected parameterless constructor to skip all setup and event
	/// wiring done by the public one.
	/// </summary>
	public class DungeonCharacterAdapter
	{
		protected DungeonCharacter _dungeonCharacter;
		protected DungeonCharacterView _dungeonView;
		
		/// <summary>
		/// Active effects keyed by name. `AddActiveVFX` adds them, and `RemoveVFXOnFinish` removes
		/// them when they finish. They are stopped and cleared on removal and stopped at each round
		/// start from age 1.
		/// </summary>
		protected Dictionary<string, VisualEffect> _visualEffects = new Dictionary<string, VisualEffect>();
	
		protected DungeonCharacterAdapter() {}
	
		public DungeonCharacterAdapter (DungeonCharacter dungeonCharacter)
		{
			this._dungeonCharacter = dungeonCharacter;
			// The view must exist before the hooks below, because the weapon-hook check and all
			// later setup read `GetDungeonView`.
			this.CreateCharacterView();
			this.GetCharacter.HandleHitpointsChanged += OnTakeDamage;
			this.GetCharacter.HandleAttack += OnAttack;
			// Weapon changes are only followed when the view has at least one attachment point,
			// since `OnAttachWeapon` indexes the first one.
			if (GetDungeonView.GetWeaponAttachments.Length > 0)
				this.GetCharacter.HandleAttachWeapon += OnAttachWeapon;
			this.GetDungeonCharacter.HandleDungeonCharacterTurn += OnDungeonCharacterTurn;
			this.GetDungeonCharacter.HandleDungeonCharacterMove += OnDungeonCharacterMove;
			this.GetDungeonCharacter.HandleDungeonCharacterRemoved += OnDungeonCharacterRemove;
			this.GetDungeonCharacter.HandleDungeonCharacterRoundStart += OnDungeonCharacterNextRound;
			this.GetDungeonCharacter.HandleDungeonCharacterSteal += OnDungeonCharacterSteal;

			this.GetDungeonView.SetInitialPosition(this._dungeonCharacter._position);
			this.SetRandomInitialOrientation();
			this.UpdateVisibility();
			this.ShowHealthStatus();

			// The scroll overlay appears when the character adds questions and the pool holds
			// fewer cards than the larger of package and preloaded counts, or that count is zero.
			// Example: package 10, preloaded 12 gives 12, so a pool of 8 shows it.
			int CardCountSoFar = Mathf.Max(MasterManager.Quiz.CurrentPackage.Cards.Count, MasterManager.Quiz.CardCountPreloaded);
			int CurrentQuestionCount = MasterManager.Quiz.NumberOfCardsInPool();
			if (_dungeonCharacter._character.AddQuestions != 0)
			{
				// We don't have enough questions, show aura
				if (CurrentQuestionCount < CardCountSoFar || CardCountSoFar == 0)
				{
					GameObject scrollOverlay = Game.Instance._visualEffectPool.CreateGraphicAssetByID("ScrollOverlay");
					scrollOverlay.name = "ScrollOverlay";
					scrollOverlay.transform.parent = this.GetDungeonView.transform;
					scrollOverlay.transform.localPosition = Vector3.zero;
				}
			}			
		}
	
		public Character GetCharacter {
			get {
				return _dungeonCharacter._character;
			}
		}
	
		public DungeonCharacter GetDungeonCharacter {
			get {
				return _dungeonCharacter;
			}
		}
	
		public DungeonCharacterView GetDungeonView {
			get {
				return _dungeonView;
			}
		}
	
		public MathExtension.int2 Position {
			get {
				return _dungeonCharacter._position;
			}
		}
	
		public int DirectionIndex {
			get {
				return _dungeonCharacter._direction;
			}
		}
	
		/// <summary>
		/// Mirrors the constructor's subscriptions so the model no longer calls into this adapter.
		/// The weapon hook is removed under the same attachment check used when adding it.
		/// </summary>
		public virtual void UnhookDungeonCharacterHandles()
		{
			this.GetCharacter.HandleHitpointsChanged -= OnTakeDamage;
			this.GetCharacter.HandleAttack -= OnAttack;
			this.GetDungeonCharacter.HandleDungeonCharacterTurn -= OnDungeonCharacterTurn;
			this.GetDungeonCharacter.HandleDungeonCharacterMove -= OnDungeonCharacterMove;
			this.GetDungeonCharacter.HandleDungeonCharacterRemoved -= OnDungeonCharacterRemove;
			this.GetDungeonCharacter.HandleDungeonCharacterRoundStart -= OnDungeonCharacterNextRound;
			this.GetDungeonCharacter.HandleDungeonCharacterSteal -= OnDungeonCharacterSteal;
			if (this.GetDungeonView != null && GetDungeonView.GetWeaponAttachments.Length > 0)
				this.GetCharacter.HandleAttachWeapon -= OnAttachWeapon;
		}
		
		/// <summary>
		/// Activates the view just long enough to find the star hook, which leaves it inactive. It
		/// then refreshes health and visibility and plays idle once the character is visible and
		/// not stunned.
		/// </summary>
		internal void SetupCharacterData()
		{
			FindTweetingStarsHook();
			
			UpdateHealthStatus();
			UpdateVisibility();
			
			if (!GetCharacter.HasStunningEffect() && _dungeonCharacter._age >= 1)
				GetDungeonView.PlayIdle();
		}
		
		/// <summary>
		/// Non-solid characters never get a health bar. The bar is created lazily, only once, from
		/// the shared template and sized to the maximum hitpoints.
		/// </summary>
		protected void ShowHealthStatus()
		{
			if (!this.GetCharacter.IsSolid)
				return;
			if (this.GetDungeonView.GetHealthStatusView == null) {
				GameObject template = MasterDungeonCharacterAdapter.TemplateCharacterStatusBar;
				int maxHitpoints = this.GetCharacter.Hitpoints.Max;
				GetDungeonView.CreateHealthStatus(template, maxHitpoints);
			}
			GetDungeonView.ShowHealthStatus();
		}
	
		protected void CreateCharacterView()
		{
			// When the character pool has the asset, the asset is wrapped in a new frame object
			// named after the character. That frame carries the view component and the child's
			// Animator. Otherwise the floor view builds the view.
			GraphicAssetPool characterPool = MasterDungeonCharacterAdapter.CharacterAssetPool;
			if (characterPool.Contains(this.GetCharacter.AssetID)) {
				
				GameObject character = characterPool.CreateGraphicAssetByID(this.GetCharacter.AssetID);
				GameObject frame = new GameObject(GetCharacter.Name);
				frame.transform.localPosition = Vector3.zero;
				character.transform.parent = frame.transform;
				this._dungeonView = frame.AddComponent<DungeonCharacterView>();
				this._dungeonView.SetCharacterTransform(character.transform);
				this._dungeonView._animator = character.GetComponent<Animator>();
				
				frame.transform.parent = MasterAdapter.FloorRootTransform;
			} else {
				this._dungeonView = MasterAdapter.FloorAdapter._dungeonFloorView.CreateCharacterView(GetCharacter);
			}
			
			this._dungeonView.SetInitialPosition(Position);
			
			// Non-solid characters start at age 1, so they are visible at once and unanimated.
			// Solid ones still at age 0 get the spawn effect, which subclasses may replace.
			if (!GetCharacter.IsSolid) {
				this.GetDungeonCharacter._age = 1;
				this.GetDungeonView.HasNoAnimation();
				return;
			}
			else if (this.GetDungeonCharacter._age == 0)
				this.StartVFXOnCreateView();
		}
	
		private void SetRandomInitialOrientation()
		{
			int direction = this._dungeonCharacter._direction;
			// A stored direction of 8 is replaced by a random value from 0 to 3 and written back
			// to the model. The view is then rotated 90 degrees per step.
			if (direction == 8) {
				direction = UnityEngine.Random.Range(0,4);
				this._dungeonCharacter._direction = direction;
			}
			this.GetDungeonView.SetInitialOrientation(90.0f*direction);
		}
	
		protected virtual void StartVFXOnCreateView() {
			Game.Instance._visualEffectPool.StartVisualEffect("MonsterSpawn", this, null, null, RemoveVFXOnFinish);
		}
	
		private void OnDungeonCharacterTurn(bool immediate)
		{
			int direction = this._dungeonCharacter._direction;
			// Directions 0 to 3 map to 0, 90, 180 and 270 degrees. From 4 on, 45 degrees is added.
			// For example, direction 5 gives 450 + 45 = 495, which is the same heading as 135.
			float orientation = 90.0f * direction;
			if (direction >= 4)
				orientation += 45.0f;
			
			// The turn snaps instead of animating for the player or once the model's round count
			// is above zero.
			immediate = immediate || GetDungeonView._isPlayer || _dungeonCharacter.Round > 0;
			this.GetDungeonView.SetOrientation(orientation, immediate);
		}
	
		const float TimeBreak = 0.2f;
	
		private void OnDungeonCharacterMove()
		{
			// The player and characters whose round count is above zero move at once. Others wait
			// for a `TimeBreak`-second tween to complete first. Both paths hand the model's
			// move-finished handler to the view.
			bool immidiate = GetDungeonView._isPlayer || _dungeonCharacter.Round > 0;
			
			if (immidiate) {
				this.GetDungeonView.SetPosition(this._dungeonCharacter._position, this._dungeonCharacter.HandleDungeonCharacterMoveFinished);
			} else {
				Go.to(this.GetDungeonView.transform, TimeBreak, new GoTweenConfig().onComplete(x => {
					this.GetDungeonView.SetPosition(this._dungeonCharacter._position, this._dungeonCharacter.HandleDungeonCharacterMoveFinished);
				}));
			}
		}
	
		private void OnDungeonCharacterRemove()
		{
			// Effects are copied out before stopping so that any callback removing dictionary
			// entries does not alter the dictionary during enumeration.
			List<VisualEffect> visualEffectsCopy = new List<VisualEffect>();
			foreach(KeyValuePair<string, VisualEffect> kvp in  _visualEffects) {
				visualEffectsCopy.Add(kvp.Value);
			}
			foreach(VisualEffect vfx in visualEffectsCopy) {
				vfx.ForceStopEffect();
			}
			_visualEffects.Clear();
		}

		/// <summary>
		/// The hook lookup runs with the view active, and the view is always left inactive
		/// afterwards.
		/// </summary>
		void FindTweetingStarsHook()
		{
			GetDungeonView.gameObject.SetActive(true);
			GetDungeonView.FindTweetingStarsHook();
			GetDungeonView.gameObject.SetActive(false);
		}
	
		private void OnDungeonCharacterNextRound()
		{
			// On the first visible round, a stunned character gets a cloned sleep overlay and its
			// star hook is looked up.
			if (_dungeonCharacter._age == 1) {
				if (_dungeonCharacter._character.HasStunningEffect()) {
					Game.Instance._visualEffectPool.StartClonedVisualEffect("SleepOverlay", this);
				}
				FindTweetingStarsHook();
			}
			
			if (_dungeonCharacter._age >= 1) {
				if(this._visualEffects.Count > 0) {
					// The dictionary is copied for the same reason as on removal, because a
					// stopped effect may unregister itself.
					List<VisualEffect> visualEffectsCopy = new List<VisualEffect>();
					foreach(KeyValuePair<string, VisualEffect> kvp in  _visualEffects) {
						visualEffectsCopy.Add(kvp.Value);
					}
			
					foreach(VisualEffect vfx in visualEffectsCopy) {
						vfx.StopEffect();
					}
				}
				
				if (!_dungeonCharacter._character.WasAttacked())
					_dungeonView.HideTweetingStars();
			}
	
			UpdateVisibility();
		}
	
		public virtual void UpdateVisibility()
		{
			// The view is only updated when its enabled state differs from `_age > 0`, or for a
			// non-solid character at age 1. On becoming visible, both AIs aim at the local player
			// unless that player is defeated.
			bool visible = this._dungeonCharacter._age > 0;
			if (visible != this.GetDungeonView.isEnabled || (GetDungeonCharacter._age == 1 && !GetCharacter.IsSolid)) {
				this.GetDungeonView.EnableRenderer(visible);
				if (visible) {
					if (!MasterAdapter.FloorAdapter._dungeonFloor.GetLocalPlayer._character.IsDefeated()) {
						this._dungeonCharacter.MovementAI.SetAim(MasterAdapter.FloorAdapter._dungeonFloor.GetLocalPlayer);
						this._dungeonCharacter.AttackAI.SetAim(MasterAdapter.FloorAdapter._dungeonFloor.GetLocalPlayer);
					}

					if (!GetCharacter.HasStunningEffect() && _dungeonCharacter._age == 1)
						this.GetDungeonView.PlayIdle();
				}
			}
		}
	
		/// <summary>
		/// Skipped for non-solid characters. Otherwise it ensures the bar exists before setting it
		/// to the current hitpoints.
		/// </summary>
		public virtual void UpdateHealthStatus()
		{
			if (!this.GetCharacter.IsSolid)
				return;
			this.ShowHealthStatus();
			this.GetDungeonView.GetHealthStatusView.UpdateHealthStatus(this.GetCharacter.Hitpoints.Current);
		}
	
		protected void OnTakeDamage(Character self, int value, int change)
		{
			// A negative value animates the bar by `change`. The `damage` flag is set only for
			// non-players with more than 8 maximum hitpoints. Any other value refreshes the bar
			// directly.
			if (value < 0) {
				bool damage = !GetDungeonView._isPlayer && GetCharacter.Hitpoints.Max > 8;

				this.GetDungeonView.AnimUpdateHealthStatus(this.GetCharacter.Hitpoints.Current, change, damage);
			}
			else
				this.UpdateHealthStatus();
	
			// A defeated character is removed from the floor before the death animation plays. A
			// surviving character plays a hit reaction when `change` is non-zero and a block when
			// it is zero.
			if (self.IsDefeated()) {
				DungeonFloor.GetInstance.RemoveCharacter(self);
				GetDungeonView.PlayDie(this);
			} else if (value < 0) {
				if (change != 0)
					this.GetDungeonView.PlayHit();
				else
					this.GetDungeonView.PlayBlock();
			}
		}
	
		protected void OnAttack(bool distance)
		{
			this.GetDungeonView.PlayAttack(distance);
		}
		
		public void OnDungeonCharacterSteal()
		{
			this.GetDungeonView.PlaySteal();
		}

		protected void OnAttachWeapon(Item oldWeapon, Item newWeapon)
		{
			// Only the first attachment point is used. Its existing child is destroyed first, so a
			// null new weapon just clears it. A new model is only created when the item pool has
			// its asset.
			WeaponAttachment attachment = this.GetDungeonView.GetWeaponAttachments [0];
			if (attachment.transform.childCount != 0)
				GameObject.Destroy(attachment.transform.GetChild (0).gameObject);
			
			if (newWeapon != null) {
				GraphicAssetPool weaponsPool = MasterAdapter.ItemAssetPool;
				if (weaponsPool.Contains(newWeapon.AssetID)) {
					GameObject weapon = weaponsPool.CreateGraphicAssetByID (newWeapon.AssetID.ToString ());
					weapon.transform.parent = attachment.transform;
					weapon.transform.localPosition = Vector3.zero;
					weapon.transform.localRotation = Quaternion.identity;
					weapon.transform.localScale = Vector3.one;
				}
			}
		}
		
		/// <summary>
		/// Only the player is considered. The player is returned whenever this character's own tile
		/// is visible on the floor's color map, and null is returned otherwise.
		/// </summary>
		public virtual DungeonCharacterAdapter GetNearestEnemy()
		{
			DungeonCharacterAdapter enemy = null;
			if (MasterAdapter.FloorAdapter._dungeonFloorView._visibilityColorMap.IsVisibleAt(this._dungeonCharacter._position)) {
				int minimum = 0;
				DungeonFloorAdapter floorAdapter = MasterAdapter.FloorAdapter;
				DungeonCharacterAdapter player = floorAdapter.GetPlayer;
				int squaredLength = (this._dungeonCharacter._position - player.Position).SquareLength;
				if (enemy == null || squaredLength < minimum) {
					enemy = player;
					minimum = squaredLength;
				}
			}
			return enemy;
		}

		/// <summary>
		/// A name that is already registered has its effect replaced, with a log line, instead of
		/// throwing on a duplicate key.
		/// </summary>
		public void AddActiveVFX(string name, VisualEffect vfx)
		{
			if (_visualEffects.ContainsKey (name)) {
				_visualEffects [name] = vfx;
				Debug.Log ("overriding vfx in "+ this.GetCharacter.Name + " =>" + name);
			}
			else
				_visualEffects.Add(name, vfx);
		}

		public void RemoveVFXOnFinish(VisualEffect removeVFX)
		{
			// Effects of type `ViewFollowGameObject` are left in the dictionary. For the others,
			// the first key holding this effect is removed.
			if (removeVFX as ViewFollowGameObject != null)
				return;
			
			string handleName = string.Empty;
			foreach(KeyValuePair<string, VisualEffect> kvp in  _visualEffects) {
				if (kvp.Value == removeVFX) {
					handleName = kvp.Key;
					break;
				}
			}
			
			if (handleName != string.Empty)
				_visualEffects.Remove(handleName);
		}
		
		public override string ToString()
		{
			return string.Format("[DungeonCharacterAdapter:{0} {1}]", GetCharacter.Name, Position);
		}

		/// <summary>
		/// A list of adapters whose text form is the count and capacity, e.g. "3 (4)".
		/// </summary>
		public class List : System.Collections.Generic.List<DungeonCharacterAdapter>  {
			public List() { }
			public override string ToString() { return Count+" ("+Capacity+")"; }
		}
	}
}
