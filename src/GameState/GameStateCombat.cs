/*
 * Runs one melee or ranged attack between the local player and a beast, as a state on the game's
 * state stack. PreparePlayerFightWithEnemyOnPosition must run first: it picks the two character
 * adapters and turns them face to face. Enter then lights the enemy's tile and, after a tween
 * delay, DelayEnter may push a new-questions screen before the quiz is pushed. When the quiz ends,
 * OnAttackQuizFinished pops the quiz and then this state, and Exit launches the attack through the
 * Explore state using the stored quiz result, then clears the adapters.
 */
using UnityEngine;
using Gui;
using Model;
using MathExtension;
using Tools;
using Model.Quiz;
using View;
using View.Camera;
using Core;
using Model.Dungeon;
using Adapter.Floors;
using Adapter.Characters;
using Model.RPG.Characters;

namespace GameState
{   
    [System.Serializable]
    public class GameStateCombat : AbstractGameState
    {
        public GameCamera   _gameCamera;
        public QuizResult   _quizResult;

        /// <summary>
        /// Seconds the player tween runs before DelayEnter is called.
        /// </summary>
        public float _delayTime = 0.5f;

        /// <summary>
        /// Set when a new-cards screen was pushed over combat; the quiz is then deferred until
        /// Resume runs.
        /// </summary>
        bool _newQuestionBreak = false;
        /// <summary>
        /// Filled by the player's rotation out-parameter in SetPlayerEnemyFaceToFace; when true,
        /// StartAttack fires a distance attack instead of a melee one.
        /// </summary>
        bool _rangeAttack = false;

        DungeonCharacterAdapter _dcaPlayer; // UsedToRestoreOnExit Player
        DungeonCharacterAdapter _dcaEnemy;  // UsedToRestoreOnExit Enemy


        public DungeonFloorAdapter GetDungeonFloorAdapter
        {
            get { return Core.Game.Instance.GetFloorAdapter; }
        }

        public DungeonCharacterAdapter FightingPlayer
        {
            get { return _dcaPlayer; }
        }

        public DungeonCharacterAdapter FightingEnemy
        {
            get { return _dcaEnemy; }
        }

        public bool IsFightPrepared()
        {
            // Only the player adapter is checked, because PreparePlayerFightWithEnemyOnPosition
            // sets both adapters together and Exit clears both.
            return _dcaPlayer != null;
        }

        public bool IsPlayerAlive()
        {
            return _dcaPlayer.GetDungeonCharacter._alive;
        }

        public bool RangeAttack
        {
            get { return _rangeAttack; }
        }

        public bool QuizSucceeded
        {
            get { return _quizResult.didSucceed; }
        }

        public override void  Enter()
        {
            base.Enter();
            ShowCombatLight(true);
            _newQuestionBreak = false;

            // The tween on the player adapter serves only as a timer; its onComplete calls
            // DelayEnter once _delayTime has passed.
            Go.to(_dcaPlayer, _delayTime, new GoTweenConfig().onComplete((x) =>
            {
                DelayEnter();
            }));
        }

        void DelayEnter()
        {
            // In tutorial mode the fight may already be over when the delayed call fires, so the
            // stack and the beast are checked before going on.
            if (Core.Game.Instance.IsInTutorialMode)
            {
                // This fight was cancelled already
                if ((Core.Game.Instance._gameStateStack.GetCurrentGameState != this) || _dcaEnemy == null)
                {
                    return;
                }

                // The beast being attacked is no longer in the dungeon?
                // We fucked up the tutorial code, just exit combat.
                if (!DungeonFloor.GetInstance.GetBeasts.Contains(_dcaEnemy.GetDungeonCharacter))
                {
                    _dcaEnemy = null; // no attack on Exit
                    Core.Game.GetGameStateStack.PopState(); //Exit combat
                    StopEffectAttackSelection();
                    return;
                }
            }


            // Pop Up question if my questions should increase!
            if (_dcaEnemy.GetCharacter.AddQuestions > 0)
            {
                // The card is drawn only while the beast's ScrollOverlay child exists. The overlay
                // is destroyed whether or not a card came back, so a beast can add a card only in
                // the first fight in which its overlay is found.
                Transform scroll = _dcaEnemy.GetDungeonView.transform.Find("ScrollOverlay");
                if (scroll != null)
                {
                    // get card
                    QuizcardId newCard = MasterManager.Quiz.AddCardToPool();
                    // show gui
                    if (newCard != null)
                    {
                        Core.Game.GetGameStateStack.PushState(GameStateStack.State.QuestionsAdded);
                        GameStateStack.State.QuestionsAdded.ShowNewCards(new QuizcardId[] { newCard });
                        // With this flag set, the quiz is not started here; Resume starts it once
                        // combat is back on top.
                        _newQuestionBreak = true;
                    }
                    // kill Particle
                    Object.Destroy(scroll.gameObject);
                }
            }

            if (!_newQuestionBreak)
            {
                StartAutoAttack();
            }
        }

        public override void Resume()
        {
            base.Resume();

            // Resume can also run after other states above combat are popped, such as the quiz.
            // The flag limits the restart to the quiz that DelayEnter deferred, so it is not
            // started twice.
            if (_newQuestionBreak)
            {
                _newQuestionBreak = false;
                StartAutoAttack();
            }
        }

        public override void Exit()
        {
            base.Exit();
            ShowCombatLight(false);
            // The attack is launched from Exit, so it uses the adapters and _quizResult before
            // they are cleared. Exit must only run after PreparePlayerFightWithEnemyOnPosition has
            // set both adapters; a fight whose beast has left the floor clears the enemy and
            // launches none.
            if (_dcaEnemy != null)
                StartAttack();

            // Clear
            _dcaPlayer = _dcaEnemy = null;
        }

        public void StartAttack()
        {
            // Both adapters must be set, so this is valid only between a successful prepare call
            // and the clearing in Exit.
            DungeonCharacter player = _dcaPlayer.GetDungeonCharacter;
            DungeonCharacter enemy = _dcaEnemy.GetDungeonCharacter;
            if (_rangeAttack)
            {
                GameStateStack.State.Explore.StartDistanceAttack("SwordBlueFireTrail", player, enemy, _quizResult, true);
            }
            else
            {
                GameStateStack.State.Explore.StartAttack(player, enemy, _quizResult, true);
            }
        }

        public bool PreparePlayerFightWithEnemyOnPosition(int2 position)
        {         
            // Check if enemy on position!
            DungeonFloor dungeon = DungeonFloor.GetInstance;
            var playerModel = dungeon.GetLocalPlayer;
            var enemyModel = dungeon.GetCharacterAtPosition(position);

            // Let player fight
            if (enemyModel != null && enemyModel._character.IsSolid)
            {
                DungeonFloorAdapter dungeonAdapter = Core.Game.Instance.GetFloorAdapter;
                _dcaPlayer = dungeonAdapter.GetCharacterAdapter(playerModel._character);
                _dcaEnemy = dungeonAdapter.GetCharacterAdapter(enemyModel._character);

                SetPlayerEnemyFaceToFace(); // Set Player and Enemy View to face to face

                return true;
            }
            else
            {
                _rangeAttack = false;
            }

            return false;
        }
     
        void SetPlayerEnemyFaceToFace()
        {
            bool enemyViewRotated;
            // The enemy's rotation flag is discarded; only the player's rotation decides whether
            // the attack is ranged.
            _dcaEnemy.GetDungeonCharacter.RotateFaceToEnemy(_dcaPlayer.GetDungeonCharacter, out enemyViewRotated);

            _dcaPlayer.GetDungeonCharacter.RotateFaceToEnemy(_dcaEnemy.GetDungeonCharacter, out _rangeAttack);
        }

        void StartAutoAttack()
        {
            // With an empty card pool no quiz can be asked, so combat ends at once. The shared
            // quiz result is reset first, and that reset result is what the attack launched from
            // Exit uses.
            if (MasterManager.Quiz.NumberOfCardsInPool() != 0)
            {
                GameStateStack.State.Quiz._quizId = "OneOfFourQuiz";
                // The callback is stored on the shared quiz state and is invoked when that quiz
                // finishes.
                GameStateStack.State.Quiz._onQuizFinished = OnAttackQuizFinished;
                Core.Game.GetGameStateStack.PushState(GameStateStack.State.Quiz);
            }
            else
            {
                _quizResult = GameStateStack.State.Quiz._quizResult; // get reference to Quiz result
                _quizResult.Reset();
                Core.Game.GetGameStateStack.PopState(); //Exit combat
                StopEffectAttackSelection();
            }
        }

        //Player pressed quizbutton
        public void OnQuizButtonPressed(bool success)
        {
            if (success)
            {
                // The cast assumes the player adapter wraps a Player; any other character type
                // throws InvalidCastException.
                Player player = (Player)_dcaPlayer.GetCharacter;
                Core.Game.Instance._skillPanelControl.AddOneGeniusPoint(player, GameStateStack.State.Quiz.GetCurrentQuiz);
            }
        }

        //called when player pressed quizbutton
        public void OnAttackQuizFinished()
        {
            Core.Game.GetGameStateStack.PopState(); //GameStateQuestion
            StopEffectAttackSelection();
            // If the player died during the quiz, combat is not popped, and _quizResult keeps
            // whatever it held before.
            if (IsPlayerAlive())
            {
                // This keeps a reference to the quiz state's own result object, not a copy, so
                // later changes made through the quiz state are seen here.
                _quizResult = GameStateStack.State.Quiz._quizResult; // get reference to Quiz result
                Core.Game.GetGameStateStack.PopState(); // gamestateCombat
            }
        }

        void StopEffectAttackSelection()
        {
            Core.Game.Instance._visualEffectPool.ForceStopAllEffect("AttackSelection"); // Debug to Stop Hand after attack
        }
    
        void ShowCombatLight(bool on)
        {
            GameObject combatLight = Core.Game.Instance._visualEffectPool.GetGraphicAssetByID("CombatLight");

            if (on)
            {
                // Without a prepared fight there is no enemy to place the light on, so it is
                // neither moved nor switched on, while switching it off still works.
                if (!IsFightPrepared())
                {
                    return;
                }
                // set position
                Vector3 pos = ModelToView.GetVector3(_dcaEnemy.Position); // Pos is in whole Block
                combatLight.transform.position = pos;
            }

            // on/off
            combatLight.SetActive(on);
        }
    }
}
