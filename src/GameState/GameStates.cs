/*
 * Keeps the game's active states on a stack whose top is the current state, and gives each
 * transition a fixed order of Exit, Enter, Pause and Resume calls on the states involved.
 * ResetStateStack exits every stacked state from the top down before entering the new one.
 * ChangeState replaces only the top state, and PushState pauses the top and enters a new state
 * above it. PopState exits the top and resumes the state now exposed. After each transition the
 * stack is written into a slash-separated debug string. GameStates holds one shared instance per
 * named state, reached through the static State property, and two concrete states adjust the
 * enter, pause, resume and exit steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameState
{
    [System.Serializable]
    public class GameStateStack
    {
        /// <summary>
        /// The top entry is the current state. Every entry below the top got there by being the top
        /// when PushState paused it, because ResetStateStack leaves one entry and ChangeState only
        /// swaps the top.
        /// </summary>
        private Stack<AbstractGameState> _gameStateStack = new Stack<AbstractGameState>();

        /// <summary>
        /// Rebuilt by UpdateStackString after every transition, so it always reflects the stack as
        /// of the last call.
        /// </summary>
        public string _debugCurrentStack = string.Empty;

        /// <summary>
        /// Static shortcut to the one GameStates instance held by the game singleton.
        /// </summary>
        public static GameStates State
        {
            get { return Core.Game.Instance._gameStates; }
        }

        /// <summary>
        /// Looks at the top without removing it and returns null while the stack is empty, so
        /// callers must handle null before the first state is entered.
        /// </summary>
        public AbstractGameState GetCurrentGameState
        {
            get 
            { 
                if (_gameStateStack.Count > 0)
                {
                    return _gameStateStack.Peek();
                }

                return null;
            }
        }

        /// <summary>
        /// Exits every stacked state from the top down, each popped before its Exit runs, then
        /// makes the given state the only entry.
        /// </summary>
        public void ResetStateStack(AbstractGameState state)
        {
            while (_gameStateStack.Count > 0)
            {
                Log("change exit");
                AbstractGameState prevState = _gameStateStack.Pop();
                prevState.Exit();
            }

            // The push comes before Enter, so GetCurrentGameState already returns the new state
            // while it enters. A state that pops itself from Enter, as GameStateUpgrade can,
            // removes itself and not the state below.
            _gameStateStack.Push(state);
            state.Enter();
            Log("change enter");

            this.UpdateStackString();
        }

        /// <summary>
        /// Change the current GameState to a new State.
        /// </summary>
        /// <param name="state">State.</param>
        public void ChangeState(AbstractGameState state)
        {
            // exit from current State.
            if (_gameStateStack.Count > 0)
            {
                Log("change exit");
                AbstractGameState prevState = _gameStateStack.Pop();
                prevState.Exit();
            }

            // With an empty stack this is a plain push. Otherwise the new state takes the exited
            // state's slot, and the states beneath stay paused with no Resume call.
            _gameStateStack.Push(state);
            state.Enter();
            Log("change enter");

            this.UpdateStackString();
        }

        /// <summary>
        /// Interrupt current GameState, push a new State.
        /// </summary>
        /// <param name="state">State.</param>
        public void PushState(AbstractGameState state)
        {
            // The covered state is paused, not exited, so it stays on the stack and PopState can
            // later resume it.
            if (_gameStateStack.Count > 0)
            {
                Log("pause");
                // The push has not happened yet, so this still pauses the state being covered.
                GetCurrentGameState.Pause();
            }

            _gameStateStack.Push(state);
            state.Enter();
            Log("push");

            this.UpdateStackString();

        }
        
        /// <summary>
        /// Pop the current GameState, resume GameState.
        /// </summary>
        public void PopState()
        {
            // Popping an empty stack does nothing except refresh the debug string.
            if (_gameStateStack.Count > 0)
            {
                Log("pop");
                AbstractGameState prevState = _gameStateStack.Pop();
                prevState.Exit();
            }

            // This is checked separately because popping the last state leaves nothing to resume.
            if (_gameStateStack.Count > 0)
            {
                // The state exposed here was paused by PushState when it was covered, so each
                // Resume matches an earlier Pause.
                GetCurrentGameState.Resume();
                Log("resume");
            }

            this.UpdateStackString();
       
        }

        private void UpdateStackString()
        {
            _debugCurrentStack = string.Empty;
            foreach (AbstractGameState state in this._gameStateStack)
            {
                // Enumerating a Stack runs from top to bottom, and each name is prefixed, so the
                // string reads bottom first. For example, A pushed then B gives "B/" and then
                // "A/B/".
                _debugCurrentStack = state._debugStateName + "/" + _debugCurrentStack;
            }
        }

        private void Log(string msg)
        {
        }
    }

    // State
    [System.Serializable]
    public class GameStateTutorial : GameStateExplore
    {
        public Animator _animator;

        public View.TutorialMode _tutorialMode;

        public View.TutorialModeClickMotion _tutorialModeClickMotion;
        
        /// <summary>
        /// Only while a quiz is showing does pausing freeze the animator, show the click-motion
        /// helper at the current swipe position with the tutorial's delta, and hide the swipe and
        /// pause UI. Otherwise Pause does nothing.
        /// </summary>
        public override void Pause()
        {
            if (_tutorialMode.IsShowingQuiz == true)
            {
                _animator.speed = 0f;
                _tutorialModeClickMotion.gameObject.SetActive(true);
                _tutorialModeClickMotion._delta = _tutorialMode.GetDelta;
                _tutorialModeClickMotion._fromPosition = _tutorialMode.GetCurrentSwipePosition;
                _tutorialMode.UpdateSwipeAndPauseUIsActive(false);
            }
        }

        /// <summary>
        /// Runs the base resume first and then restores animator speed and the swipe and pause UI,
        /// even when Pause changed nothing.
        /// </summary>
        public override void Resume()
        {
            base.Resume();
            
            _animator.speed = 1f;

            // Set after base.Resume, so this value stands whatever the base call left in the
            // inherited flag.
            _ignoreInput = true;
            _tutorialMode.UpdateSwipeAndPauseUIsActive(true);
        }

        public override void Exit()
        {
            base.Exit();

            // After the base exit, stops all effects in the game's effect pool under the
            // "AttackSelection" key.
            Core.Game.Instance._visualEffectPool.ForceStopAllEffect("AttackSelection");
        }
    }

    // State
    [System.Serializable]
    public class GameStateUpgrade : AbstractGameState
    {
        public Gui.Menu.GuiUpgradeRaw _guiUpgradeRaw;

        /// <summary>
        /// The player is set before base.Enter and before the choices are built. The cast throws if
        /// the local player's character is not a Player.
        /// </summary>
        public override void Enter()
        {
            // set player
            _guiUpgradeRaw._player = (Model.RPG.Characters.Player)Core.Game.Instance.GetDungeonFloor.GetLocalPlayer._character;

            base.Enter();

            // When no choices can be set, the state pops itself at once. Because the stack pushes
            // before Enter, this removes the upgrade state, and the state beneath, if any, is
            // resumed.
            if (_guiUpgradeRaw.SetUpgradeChoices() == false)
            {
                Core.Game.GetGameStateStack.PopState();
            }
        }
    }

    /// <summary>
    /// One field per named state. Several names share a class, such as GameStateIdle for many
    /// screens and GameStatePackages for three, but each field is its own instance with its own
    /// data.
    /// </summary>
    [System.Serializable]
    public class GameStates
    {
        public GameStateIdle Startup = new GameStateIdle();
        public GameStateMenu Menu = new GameStateMenu();
        public GameStateIdle MenuHerosInn = new GameStateIdle();
        public GameStateExplore Explore = new GameStateExplore();
        public GameStateCombat Combat = new GameStateCombat();
        public GameStateQuiz Quiz = new GameStateQuiz();
        public GameStateQuestionsAdded QuestionsAdded = new GameStateQuestionsAdded();
        public GameStateFirstEncounter FirstEncounter = new GameStateFirstEncounter();
        public GameStatePackages PackageSelection = new GameStatePackages();
        public GameStatePackages QuizletInstall = new GameStatePackages();
        public GameStatePackages RecentPackageSelection = new GameStatePackages();
        public GameStateIdle Settings = new GameStateIdle();
        public GameStateIdle SettingsSound = new GameStateIdle();
        public GameStateIdle SettingsMore = new GameStateIdle();
        public GameStateIdle PackageProgressStart = new GameStateIdle();
        public GameStateIdle PackageProgressResume = new GameStateIdle();
        public GameStateIdle PackageReview = new GameStateIdle();
        public GameStateIdle PackageAttribution = new GameStateIdle();
        public GameStateIdle TutorialStart = new GameStateIdle();
        public GameStateTutorial Tutorial = new GameStateTutorial();
        public GameStateIdle Credits = new GameStateIdle();
        public GameStateUpgrade Upgrade = new GameStateUpgrade();
        public GameStateIdle Backpack = new GameStateIdle();
        public GameStateIdle PreFinalResult = new GameStateIdle();
        public GameStateIdle BossDefeated = new GameStateIdle();
        public GameStateIdle BossFight = new GameStateIdle();
        public GameStateFinalResult FinalResult = new GameStateFinalResult();
        public GameStateIdle FinalResultAdvanced = new GameStateIdle();

        /// <summary>
        /// A restart is passed on only to the QuestionsAdded state.
        /// </summary>
        public void GameRestart()
        {
            QuestionsAdded.GameRestart();
        }
    }
}
