/*
 * Runs dungeon exploration as a turn loop that Update advances once per frame. On the player's
 * turn, input comes from the input style and any pending GUI command; the player then walks, picks
 * up a chest, or starts combat. After that, the beasts take rounds until none has a round left or
 * a timeout forces the turn to end. Every attack waits for a 0.3 second tween before its hit
 * lands, and ranged hits land only when a pooled projectile effect arrives. _interruptTimer
 * freezes the loop while attacks play out, and _pushState holds back an upgrade or quiz state
 * until the monsters thrown out of a chest have been created. At the end of each enemy turn, the
 * player is warned of any beast with a clear line to them, and a countdown runs toward spawning a
 * new monster.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GameState
{
	using Core;
	using Gui;
	using Gui.Menu;
	using Adapter.Characters;
	using Model.Dungeon;
	using Model.Quiz;
	using Model.RPG.Characters;
	using View;
	using View.Characters;
	using View.VisualEffects;
	using int2 = MathExtension.int2;
	
	[System.Serializable]
	public class GameStateExplore : AbstractGameState
	{
		/// <summary>
		/// Pending ranged attacks keyed by their flying effect, so RemoveAndAttack can resolve the
		/// hit when that effect reports arrival; Dictionary.Add throws if the same effect is
		/// registered twice.
		/// </summary>
		private Dictionary<VisualEffect, DistanceAttack> _distanceAttacks = new Dictionary<VisualEffect, DistanceAttack>();
		private const float _TIMER_ENEMIES_FINISH = 0f;
		private const float _TIMER_UPGRADE = 0f;
		private const float _TIMER_ENEMIES_PREPARE = 0f;
		/// <summary>
		/// Pause after a melee attack before the beasts act; ranged attacks use 0 here because
		/// _interruptTimer already holds the loop until the projectile lands.
		/// </summary>
		private const float _TIMER_ENEMIES_PREPARE_ONATTACK = 0.20f;
		private const float _TIMER_ENEMIES_PREPARE_ONMISSED = 0.20f;
		/// <summary>
		/// Longest time the beasts may take to finish one round before EnemiesMove force-finishes
		/// the turn.
		/// </summary>
		private const float _TIMER_ENEMIES_TURN_MAX_TIME = 1f;
		private const float _TIMER_ENEMY_CREATE_START = 0f;
		/// <summary>
		/// Spacing between monsters thrown out of a chest, followed by a longer pause after the
		/// last one before the held state is pushed.
		/// </summary>
		private const float _TIMER_ENEMY_CREATE = 0.25f;
		private const float _TIMER_ENEMY_CREATE_FINISH = 0.50f;
		/// <summary>
		/// Upper bound on the freeze while a projectile flies; it is cleared early once every
		/// pending ranged attack has landed.
		/// </summary>
		private const float MaxInterruptionTime = 3f;
		/// <summary>
		/// Projectile speed in map units per second: for example, an AbsLength of 2 between agent
		/// and victim flies at 17 and a distance of 3 flies at 34.
		/// </summary>
		private const float DistanceAttackUnitsPerSecondSlow = 17f;
		private const float DistanceAttackUnitsPerSecondFast = 34f;
		private const int MinDistanceForSlow = 2;
		
		/// <summary>
		/// Enemy turns left before a monster spawns from the population. It is reloaded on Enter
		/// and after each spawn, and only decremented while the quiz pool holds cards.
		/// </summary>
		private int _roundsToNewMonster;
		
		/// <summary>
		/// Countdown in seconds, decremented every frame; each phase sets it and then waits until
		/// it reaches zero or below.
		/// </summary>
		private float _timer;
		
		/// <summary>
		/// Usual cycle: Player, optionally PushState, EnemiesPrepare, EnemiesMove, EnemiesFinish,
		/// EnemiesFinishSetTimer, EnemiesFinishTimerCountdown, then Player again; a combat move
		/// goes Player, PlayerInCombat, EnemiesPrepare.
		/// </summary>
		private enum ETurn {
			None,
			PushState,
			Player,
			PlayerInCombat,
			EnemiesPrepare,
			EnemiesMove,
			EnemiesFinish,
			EnemiesFinishSetTimer,
			EnemiesFinishTimerCountdown
		}
		
		/// <summary>
		/// Must be assigned before the Player phase runs, because PlayerDidMove dereferences it on
		/// every frame of that phase.
		/// </summary>
		private Tools.InputStyle.AbstractInputStyle _inputStyle;
		public Tools.InputStyle.AbstractInputStyle InputStyle { get { return _inputStyle; } set { _inputStyle = value; } }
		
		private DungeonFloor _dungeonFloor { get { return Game.Instance.GetFloorAdapter._dungeonFloor; } }
		/// <summary>
		/// The setter writes through to the Game singleton, so consuming a GUI command here clears
		/// it for everyone.
		/// </summary>
		private Game.GuiInputType _guiInput { get { return Game.Instance._guiInput; } set { Game.Instance._guiInput = value; } }
		
		/// <summary>
		/// Set on Enter and Resume so that a touch carried over from the previous state is ignored
		/// until the input reports an Idle gesture at the player's position.
		/// </summary>
		protected bool _ignoreInput;
		/// <summary>
		/// Checked at the top of Update, so Escape opens the pack in any phase, even while the loop
		/// is frozen.
		/// </summary>
		private void CheckEscapeInput() {
			if(Input.GetKeyUp(KeyCode.Escape)){
				Game.Instance.OnExploreOpenPack();
			}
		}
		/// <summary>
		/// Set by picking up a chest; while it is non-null, a finished player move goes to
		/// PushState instead of the enemy turn.
		/// </summary>
		private AbstractGameState _pushState;
		private int _createMonsters;
		private ETurn _currentTurn;
		/// <summary>
		/// While positive, Update returns right after decrementing it, which freezes every phase,
		/// including reading the player's input.
		/// </summary>
		private float _interruptTimer;
		
		public GameStateExplore()
		{
		}
		
		/// <summary>
		/// this is only true while the combat is ongoing
		/// </summary>
		/// <returns></returns>
		public bool IsPlayerInCombat() {
			return _currentTurn == ETurn.PlayerInCombat;
		}
		
		public override void Enter()
		{
			base.Enter();
			
			// Every visit starts on the player's turn, with a fresh monster countdown and no
			// pending ranged attacks.
			_timer = 0f;
			_ignoreInput = true;
			_currentTurn = ETurn.Player;
			
			_roundsToNewMonster = Game.Instance.CurrentFloorSettings.RoundsToNewMonster;
			_distanceAttacks.Clear();

			//reset skillpanels
			Game.Instance._skillPanelControl.ResetSkillPanels();
			Game.Instance._skillPanelControl.ShowDungeonSkillPanel();
		}
		
		public override void Resume()
		{
			base.Resume();
			_ignoreInput = true;
		}
		
		public override void Exit()
		{
			// Projectiles still in flight after this find no entry, so RemoveAndAttack only logs a
			// warning for them.
			_distanceAttacks.Clear();
			Game.Instance._musicController.StopPlaylist(false);
			Game.Instance._skillPanelControl.HideAllSkillPanels();

			base.Exit();
		}

		public void PreviewSkillPanel(){
			Game.Instance._skillPanelControl.ShowDungeonSkillPanel();
		}

		#region ATTACK
		/// <summary>
		/// One queued hit: who attacks whom, with which quiz result; the effect name is used only
		/// by ranged attacks.
		/// </summary>
		private class DistanceAttack
		{
			public DungeonCharacter _agent;
			public DungeonCharacter _victim;
			public QuizResult _result;
			public string _vfxName;
			
			public DistanceAttack(DungeonCharacter agent, DungeonCharacter victim, QuizResult result, string vfxName = "")
			{
				_agent = agent;
				_victim = victim;
				_result = result;
				_vfxName = vfxName;
			}
			
			public void InvokeAttack()
			{
				// Do not attack if character is no longer in the dungeon, this sometime happens because multiple projectiles can
				// hit the player

				bool victimIsValid;
				if(Model.Dungeon.DungeonFloor.GetInstance.GetLocalPlayer == _agent){
					//we've the player as the agent, so we need to check wheter the victim is also in the list and not solid
					//use contains, because obstacles and beasts are different lists
					victimIsValid = Model.Dungeon.DungeonFloor.GetInstance.GetBeasts.Contains(_victim);
				} else {
					// When the agent is not the local player, there is no list check; the hit
					// depends only on whether the victim is defeated.
					victimIsValid = true;
				}


				if (victimIsValid && !_victim._character.IsDefeated())
				{
					_agent._character.Attacks(_victim._character, _result);
				}
			}
		}
		private delegate void AttackCallback(DistanceAttack da);
		public void StartDistanceAttack(string name, DungeonCharacter agent, DungeonCharacter victim, QuizResult result, bool agentIsPlayer = false)
		{
			// The StartAttackGluonCallback call below passes setTimer false, which keeps this
			// longer freeze instead of the 0.3 second one.
			_interruptTimer = MaxInterruptionTime;
			
			DistanceAttack da = new DistanceAttack(agent, victim, result, name);
			StartAttackGluonCallback(da, StartDistanceAttackEffects, true, false);
		}
		
		/// <summary>
		/// Melee attack; player and monster attacks differ only in which sounds follow the hit.
		/// </summary>
		public void StartAttack(DungeonCharacter agent, DungeonCharacter victim, QuizResult result, bool agentIsPlayer = false)
		{
			DistanceAttack da = new DistanceAttack(agent, victim, result);
			AttackCallback callback = MonsterAttacks;
			if (agentIsPlayer)
				callback = PlayerAttacks;
			StartAttackGluonCallback(da, callback);

			// The tutorial flag is set right away, about 0.3 seconds before the delayed hit lands.
			if (Core.Game.Instance.IsInTutorialMode && agentIsPlayer && result.didSucceed) {
				victim._character.SetWasAttacked();
			}
		}

		/// <summary>
		/// Skips the tween: the animation starts and the hit lands in the same call, always with
		/// the monster sound, and the interrupt timer is left untouched.
		/// </summary>
		public void StartImmediateAttack(DungeonCharacter agent, DungeonCharacter victim, QuizResult result)
		{
			DistanceAttack da = new DistanceAttack(agent, victim, result);
			da._agent._character.InvokeAttack(false);
			MonsterAttacks(da);
		}

		internal void OnTutorialQuitRemovePendingAttackGluons()
		{
			// Projectiles still flying after this land no hit.
			_distanceAttacks.Clear();
		}

		/// <summary>
		/// Shared start of melee and ranged attacks. It plays the agent's attack (distance selects
		/// the ranged variant), then uses a 0.3 second tween on the Game transform only to delay
		/// the callback. With setTimer, the loop is frozen for the same 0.3 seconds.
		/// </summary>
		private void StartAttackGluonCallback(DistanceAttack da, AttackCallback callback, bool distance = false, bool setTimer = true)
		{
			if(setTimer)
			{
				_interruptTimer = 0.3f;
			}
			
			da._agent._character.InvokeAttack(distance);// invokes play sound - or animation
			Go.to(Core.Game.Instance.transform, 0.3f, new GoTweenConfig().onComplete(delegate(AbstractGoTween x) {
				callback(da);
			}));
		}
		
		private void StartDistanceAttackEffects(DistanceAttack da)
		{
			// In tutorial mode, a victim that has already left the beast list gets no projectile
			// and no hit.
			if(Game.Instance.IsInTutorialMode
				&& !_dungeonFloor.GetBeasts.Contains(da._victim))
				return;
			
			int2 agent = da._agent._position;
			int2 victim = da._victim._position;

			VisualEffect vfx = Game.Instance._visualEffectPool.GetVisualEffect(da._vfxName);
			
			// The pooled effect is used as a ViewPositionInterpolation, and its speed is set for
			// each shot from the tile distance.
			var distanceAttackUnitsPerSecond = (agent - victim).AbsLength <= MinDistanceForSlow ? DistanceAttackUnitsPerSecondSlow : DistanceAttackUnitsPerSecondFast;
			((vfx as ViewPositionInterpolation)._unitsPerSecond) = distanceAttackUnitsPerSecond;

			Game.Instance._visualEffectPool.StartVisualEffect(vfx, agent, victim, RemoveAndAttack);
			// Registered here so RemoveAndAttack can find this attack when the effect calls back.
			_distanceAttacks.Add(vfx, da);
			
			if(da._result.didSucceed)
				global::MasterAudio.PlaySound("MagicShot");
			else
				global::MasterAudio.PlaySound("BadShot");
		}
		
		private void PlayerAttacks(DistanceAttack da)
		{
			da.InvokeAttack();
			
			if(da._result.didSucceed)
				global::MasterAudio.PlaySound("CloseHit");
			else
				global::MasterAudio.PlaySound("BadHit");
		}
		
		private void MonsterAttacks(DistanceAttack da)
		{
			da.InvokeAttack();
			
			global::MasterAudio.PlaySound("MonsterAttack");
		}
		
		/// <summary>
		/// Completion callback of a projectile. It lands the hit, forgets the entry, and unfreezes
		/// the loop once no projectile is left, ending the MaxInterruptionTime wait early.
		/// </summary>
		private void RemoveAndAttack(VisualEffect vfx)
		{
			if (_distanceAttacks.ContainsKey(vfx))
			{
				_distanceAttacks[vfx].InvokeAttack();
				_distanceAttacks.Remove(vfx);
				
				if (_distanceAttacks.Count == 0)
				{
					_interruptTimer = 0f;
				}
			}
			else
			{
				Debug.LogWarning("on range attack: no attacker or victim could be found! " + vfx.name);
			}
		}
		#endregion
		
		/// <summary>
		/// Only the first item at the position counts. Returning true makes MovePlayer stop, so the
		/// player stays on their tile. Both chest types use up one chest from the floor settings
		/// and set _pushState; any other item type is only picked up.
		/// </summary>
		private bool PickUpSomething(int2 position)
		{
			if (_dungeonFloor.HasItemsAtPosition(position))
			{
				var dungeonItem = _dungeonFloor.GetItemsAtPosition(position)[0];
				switch (dungeonItem._item.Type)
				{
					case Model.RPG.Items.Item.ItemType.MonsterChest:
						_pushState = GameStateStack.State.Upgrade;
						// A monster chest throws out its full monster count and then opens the
						// upgrade.
						_createMonsters = Game.Instance.CurrentFloorSettings.NumMonstersInChest;
						Game.Instance.CurrentFloorSettings.currentNumChest--;
						break;
					case Model.RPG.Items.Item.ItemType.QuizChest:
						// The shared quiz state is configured before it is pushed; when it
						// finishes, it calls back into OnChestQuizFinished.
						GameStateStack.State.Quiz._quizId = "MatchingQuiz";
						GameStateStack.State.Quiz._onQuizFinished = OnChestQuizFinished; 
						if (MasterManager.Quiz.NumberOfCardsInPool() < 3)
						{
							// Upgrade only, not enough cards in the pool
							_pushState = GameStateStack.State.Upgrade;
							// Throw out more monsters when not enough cards in pool
							_createMonsters = 1 + (Game.Instance.CurrentFloorSettings.NumMonstersInChest >> 1);
						}
						else
						{
							// Open quiz after upgrade
							_pushState = GameStateStack.State.Quiz;
							_createMonsters = 0;
						}
						Game.Instance.CurrentFloorSettings.currentNumChest--;
						break;
						
				}
				// Runs for every item type, after the follow-up state has been chosen.
				dungeonItem._item.InvokePickUpItem();
			
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Called by the quiz state when the chest quiz ends, including through Escape, which
		/// records a failure; the upgrade follows only a succeeded quiz.
		/// </summary>
		private void OnChestQuizFinished()
		{
			// Pop the quiz state
			Game.GetGameStateStack.PopState();
			
			if (GameStateStack.State.Quiz._quizResult.didSucceed)
				Core.Game.GetGameStateStack.PushState(GameStateStack.State.Upgrade);
		}

		/// <summary>
		/// Turn order for the current enemy turn; it is rebuilt by DoEnemyTurnPrepare and read by
		/// the wait, round and finish steps.
		/// </summary>
		private List<DungeonCharacter> _beasts = new List<DungeonCharacter>();
		/// <summary>
		/// Beasts act in descending Round order after RestoreSpeedRound (rounds 3, 1, 2 act as 3,
		/// 2, 1; List.Sort may order equal rounds either way). Obstacles are appended unsorted
		/// after them.
		/// </summary>
		private void DoEnemyTurnPrepare()
		{
			// Create a turn (list) on the fly
			// NOTE: you must force turns by decreasing DungeonCharacter.Round
			_beasts.Clear();
			_beasts.Capacity = _dungeonFloor.GetBeasts.Count + _dungeonFloor.GetObstacles.Count;
			
			foreach (DungeonCharacter dc in _dungeonFloor.GetBeasts)
			{
				dc.RestoreSpeedRound();
				_beasts.Add(dc);
			}
			_beasts.Sort(delegate(DungeonCharacter x, DungeonCharacter y) {
				return y.Round.CompareTo(x.Round);
			});
			
			_beasts.AddRange(_dungeonFloor.GetObstacles);
			foreach (DungeonCharacter dc in _dungeonFloor.GetObstacles)
			{
				dc.RestoreSpeedRound();
			}
		}
		
		/// <summary>
		/// Starts the enemies' moves at once, skipping the EnemiesPrepare delay.
		/// </summary>
		public void SetTurnEnemyMove() {
			DoEnemyTurnPrepare();
			_currentTurn = ETurn.EnemiesMove;
		}

		/// <summary>
		/// True while any entry of the turn list is still playing out its current round.
		/// </summary>
		private bool WaitForEnemyRoundToFinish()
		{
			foreach (DungeonCharacter beast in _beasts)
			{
				if (beast.HasNotFinishedRound())
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Starts a round for each entry whose HasRoundsLeft and NextRound both succeed, advances
		/// its AI, and reports whether any did. A defeated player ends the pass at once and resets
		/// the skill panels.
		/// </summary>
		private bool DoEnemyTurnHasRoundsLeft()
		{
			bool hasRoundsLeft = false;
			foreach (DungeonCharacter beast in _beasts)
			{
				if (_dungeonFloor.GetLocalPlayer._character.IsDefeated())
				{
					Game.Instance._skillPanelControl.ResetSkillPanels();
					return false;
				}

				if (beast.HasRoundsLeft() && beast.NextRound())
				{
					beast.AdvanceAI();
					hasRoundsLeft = true;
				}
			}
			return hasRoundsLeft;
		}
		
		private void DoEnemyFinishTurn()
		{		
			DungeonPlayerAdapter player = Game.Instance.GetFloorAdapter.GetPlayer;
			DungeonFloor dungeonFloor = DungeonFloor.GetInstance;
			if (player.GetCharacter.IsDefeated())
			{
				Game.Instance.OnFinalResultDelay();
			}
			else
			{
				// Finished turn; check to see of any beast has line of sight to player
				// If so, play the danger animation
				foreach (DungeonCharacter beast in _beasts)
				{
					if (beast._character.IsSolid && beast.IsInLineOfSight(player.Position))
					{
						// The walk steps by the sign of each axis; for example, an offset of (3,0)
						// checks (1,0) and (2,0). A tile without floor path between them means
						// this beast is skipped.
						int2 dir = (player.Position - beast._position).Sign();
						bool obstacle = false;
						for (int2 position = beast._position + dir; position != player.Position; position += dir)
						{
							if (!dungeonFloor.IsFloorPathAt(position))
							{
								obstacle = true;
								break;
							}
						}
						if (obstacle)
							continue;
						
						// One danger animation is enough, so the search stops at the first beast
						// with a clear path.
						player.GetDungeonView.PlayIdleDanger();
						break;
					}
				}
			}

			foreach (DungeonCharacter monster in _beasts)
			{
				monster._character.ClearWasAttacked();
			}
			RemoveTweetingStarsFromMonsters();

			// With RoundsToNewMonster 3, the count goes 3, 2, 1, 0, so a monster appears at the
			// end of the fourth enemy turn and the count reloads; it does not move while the quiz
			// pool is empty.
			if(_roundsToNewMonster == 0)
			{
				_roundsToNewMonster = Game.Instance.CurrentFloorSettings.RoundsToNewMonster;
				Game.Instance.CurrentFloorSettings.CreateMonsterFromPopulation(dungeonFloor, false);
			}
			else if(MasterManager.Quiz.NumberOfCardsInPool() > 0) {
				--_roundsToNewMonster;
			}
		}

		/// <summary>
		/// Views given stars by a skill; each one is checked out and the set is emptied at the end
		/// of every enemy turn.
		/// </summary>
		private HashSet<DungeonCharacterView> _beastTweetingBySkill = new HashSet<DungeonCharacterView>();
		/// <summary>
		/// Duplicates and the player's own view are not added.
		/// </summary>
		public void AddCharacterViewTweetingStars(DungeonCharacterView character)
		{
			//don't hold stars for the player characterview
			if(_beastTweetingBySkill.Contains(character) == false 
				&& character != Game.Instance.GetFloorAdapter.GetPlayer.GetDungeonView){
				_beastTweetingBySkill.Add(character);
			}
			
		}

		/// <summary>
		/// invasisble skills can return invalid dungeon view, whom we'll want to remove from the tweet list
		/// </summary>
		private void RemoveTweetingStarsFromMonsters()
		{
			//stars don't tween if there are new ones created to replace them
			foreach(var monsterOfInterest in _beastTweetingBySkill)
			{
				monsterOfInterest.TimeCheckout();
			}
			_beastTweetingBySkill.Clear();
		}
		
		/// <summary>
		/// Returns true when an Attack or WalkEndPickUp command was processed, whether or not the
		/// round, fight or move went through; combat reports that a fight was set up. A pending GUI
		/// command is handled only once the gesture is Idle, and that command is consumed.
		/// </summary>
		private bool PlayerDidMove(out bool combat)
		{
			combat = false;
			
			DungeonCharacter player = _dungeonFloor.GetLocalPlayer;
			
			int2 position = player._position;
			
			if (_ignoreInput)
			{
				if (_inputStyle._input.GetInputGesture(position) == Tools.Input.InputGesture.Idle)
				{
					_ignoreInput = false;
				}
				return false;
			}
			
			Tools.Input.InputGesture gesture = Tools.Input.InputGesture.Idle;
			gesture = _inputStyle.GetGesture(position);
			
			Game.GuiInputType guiInput = Game.GuiInputType.Idle;
			if (_guiInput != Game.GuiInputType.Idle)
			{
				// While a gesture is still active, the pending GUI command stays queued and the
				// frame does nothing.
				if (gesture == Tools.Input.InputGesture.Idle)
				{
					guiInput = _guiInput;
					_guiInput = Game.GuiInputType.Idle;
					_inputStyle.ClearPositionList();
				}
				else
				{
					gesture = Tools.Input.InputGesture.Idle;
					return false;
				}
			}

			if (guiInput == Game.GuiInputType.Idle)
			{
				
				switch( _inputStyle.GetCommand(ref position))
				{
				case Tools.InputStyle.UserCommand.Idle:
					return false;
					
				case Tools.InputStyle.UserCommand.Attack:
					if (player.NextRound() && GameStateStack.State.Combat.PreparePlayerFightWithEnemyOnPosition(position))
					{
						Game.Instance._visualEffectPool.StartVisualEffect("AttackSelection", position, position);

						DungeonCharacter beast = Game.Instance.GetDungeonFloor.GetCharacterAtPosition(position);
						
						 // Show first encounter if not encountered yet
						if (beast != null)
							GameStateStack.State.FirstEncounter.OnFirstEncounterPushStateBeforeCombat(beast);
						else
							Game.GetGameStateStack.PushState(GameStateStack.State.Combat);
						combat = true;
					}
					return true;
					
				case Tools.InputStyle.UserCommand.WalkEndPickUp:
					if (player.NextRound())
						MovePlayer(player, position);
					return true;
				// Any other command falls through, and the method returns false.
				default: break;
				}
			}
			else
			{
				switch (guiInput)
				{
					case Game.GuiInputType.Clicked:
						_guiInput = Game.GuiInputType.Idle;
					break;

					// Shows a swipe hint toward the tapped tile. For example, an offset of (2,-2)
					// has sign (1,-1); equal magnitudes keep only x, so the hint points (1,0). A
					// tap on the player's own tile gives (0,0), and no hint is shown.
					case Game.GuiInputType.Illegal:
						int2 playerPos = player._position;
						int2 mapPos = _inputStyle.GetWorldToMapPosition();
						int2 diff = (mapPos - playerPos).Sign();
						bool isZeroDirection = false;
						if (Mathf.Abs(diff.x) == Mathf.Abs(diff.y))
						{
							isZeroDirection = diff.x == 0;
							diff.y = 0;
						}

						if (!isZeroDirection)
						{
							SwipeView sv = Game.Instance._swipeView;
							sv._position = sv.UIScreenPos(playerPos + new int2(0, 1)); // offset somehow
							sv._direction = ModelToView.GetVector3(diff); 
							sv.StartAnimation();
						}
					
					break;
				}
			}

			return false;
		}
		
		public override void Update()
		{
			CheckEscapeInput();
			
			// _timer keeps counting down during frames frozen by _interruptTimer, so phase delays
			// overlap with attack pauses.
			_timer -= Time.deltaTime;
			if (_interruptTimer > 0f)
			{
				_interruptTimer -= Time.deltaTime;
				if (_interruptTimer > 0f)
					return;
				// Reset to exactly zero so the leftover negative value does not trip the positive
				// check on the next frame.
				_interruptTimer = 0f;
			}
			
			switch (_currentTurn)
			{
			case ETurn.Player:
				bool combat;
				if (PlayerDidMove(out combat)) {
					if (_pushState == null) {
						_timer = 0f;
						_currentTurn = combat ? ETurn.PlayerInCombat : ETurn.EnemiesPrepare;
					} else {
						// Both start delays are 0, so the first chest monster or the held state
						// comes on the next frame.
						_timer = _createMonsters > 0 ?_TIMER_ENEMY_CREATE_START : _TIMER_UPGRADE;
						_currentTurn = ETurn.PushState;
					}
					// Visibility is refreshed after every player action that counts as a move.
					Game.Instance.GetFloorAdapter.UpdateVisibility();
				}
				break;
			case ETurn.PlayerInCombat:
				if (!GameStateStack.State.Combat.RangeAttack)
				{
					// The delay before the beasts act depends on whether the player's quiz in
					// combat succeeded.
					_timer = GameStateStack.State.Combat.QuizSucceeded ? _TIMER_ENEMIES_PREPARE_ONATTACK : _TIMER_ENEMIES_PREPARE_ONMISSED;
				}
				else
				{
					_timer = 0f;
				}
				_currentTurn = ETurn.EnemiesPrepare;
				break;
			case ETurn.EnemiesFinishSetTimer:
				// With a finish delay of 0, the countdown passes on the next frame, so the return
				// to Player takes two frames.
				_timer = _TIMER_ENEMIES_FINISH;
				_currentTurn = ETurn.EnemiesFinishTimerCountdown;
				break;
			case ETurn.EnemiesFinishTimerCountdown:
				if (_timer <= 0f) {
					_currentTurn = ETurn.Player;
				}
				break;
			case ETurn.EnemiesPrepare:
				if (_timer <= 0f) {
					DoEnemyTurnPrepare();
					_currentTurn = ETurn.EnemiesMove;
				}
				break;
			case ETurn.EnemiesMove:
				// Waits for beast animations; _timer is reset to the maximum each time new rounds
				// start, so the force-finish fires once they take longer than that.
				if (WaitForEnemyRoundToFinish())
				{
					// waiting for monster animation to finish, time out if this is taking too long
					if (_timer <= 0f)
					{
						// A forced finish logs each beast that is still in its round.
						_currentTurn = ETurn.EnemiesFinish;
						foreach (DungeonCharacter beast in _beasts)
						{
							if (beast.HasNotFinishedRound())
								Common.QRDebug.ScreenMessageQueue.LogMessage(beast._character.Name + " didn't finish in time, force finish enemies' turn");
						}
					}
				}
				else
				{
					if (!DoEnemyTurnHasRoundsLeft())
						_currentTurn = ETurn.EnemiesFinish;
					else
						_timer = _TIMER_ENEMIES_TURN_MAX_TIME; // Reset the timer
				}
				break;
			case ETurn.EnemiesFinish:
				DoEnemyFinishTurn();
				Game.Instance.GetFloorAdapter.UpdateVisibility();
				_currentTurn = ETurn.EnemiesFinishSetTimer;
				break;
			case ETurn.PushState:
				// For example, with three monsters: one is created at once, the second 0.25 s
				// later, the third 0.25 s after that, and the state is pushed 0.5 s later; the
				// loop then goes on to EnemiesPrepare.
				if (_timer <= 0f)
				{
					if (_createMonsters > 0)
					{
						Game.Instance.CurrentFloorSettings.CreateMonsterFromPopulation(_dungeonFloor, true);
						_createMonsters--;
						
						_timer = (_createMonsters == 0) ? _TIMER_ENEMY_CREATE_FINISH : _TIMER_ENEMY_CREATE;
					}
					else if (_timer <= 0f)
					{
						Game.GetGameStateStack.PushState(_pushState);
						_pushState = null;
						_currentTurn = ETurn.EnemiesPrepare;
					}
				}
				break;
			}
		}

		/// <summary>
		/// A blocked tile does nothing; a tile with an item is picked up instead of entered;
		/// otherwise the player moves and the step sound plays.
		/// </summary>
		private void MovePlayer(DungeonCharacter player, int2 newposition)
		{
			if (!_dungeonFloor.FreePosition(newposition))
				return;

			if (PickUpSomething(newposition))
				return;
			
			_dungeonFloor.MoveCharacterToPosition(_dungeonFloor.GetLocalPlayer, newposition);
			global::MasterAudio.PlaySound("PlayerMove");

		}

		#region DEBUGGING
		/// <summary>
		/// Debug dump of the turn phase, monster countdown, timer and GUI input, with each line
		/// prefixed by front.
		/// </summary>
		public string GetMessage(string front) {
			StringBuilder sb = new StringBuilder();
			sb.Append(front); sb.AppendLine("turn: " + _currentTurn);
			sb.Append(front); sb.AppendLine("rounds: " + _roundsToNewMonster);
			sb.Append(front); sb.AppendLine("timer: " + _timer);
			sb.Append(front); sb.AppendLine("gui input: " + _guiInput);
			return sb.ToString();
		}
		#endregion
	}
}
