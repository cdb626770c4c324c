/*
 * Drives the tutorial through GameRun scripts of clicks, sends and waits, and after each step
 * checks the game state, the shown headline, and the player's position and genius points. Step
 * holds the sequence that each info display goes through: fade out, advance, optional stat reset,
 * fade in, then the step's own events. The two facts cover a first new game reaching package
 * selection, and a tutorial whose package file has been deleted.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 4: the tutorial. In the game TutorialMode's Animator calls its animation events; here
    /// `send` does, step by step in the order that host/tutorial.txt runs and explains.
    /// </summary>
    public class TutorialTests
    {
        /// <summary>
        /// Events for a quiz step: a swipe north and a move, then two seconds for the encounter to
        /// open the quiz state, which the loop below asserts.
        /// </summary>
        private static readonly string[] Quiz = { "send TutorialMode SetSwipePositions N", "send TutorialMode MovePlayer", "wait 2" };
        /// <summary>
        /// Taps the correct answer and finishes its animation; after these the loop expects the
        /// tutorial state again and one more genius point.
        /// </summary>
        private static readonly string[] TapAnswer = { "send TutorialModeClickMotion GetCorrectAnswerPosition", "send TutorialModeClickMotion AnimationFinished", "wait 2" };

        [Fact]
        public void FirstNewGameRunsTheTutorialIntoPackageSelection()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3", "click OnMenuNewGame", "wait 1");
                // Starting a new game for the first time sets TutorialPlayed to 1.
                Assert.Equal(1, GamePrefs.GetInt("TutorialPlayed"));
                run.Run("click OnSkipButtonPressed", "wait 3");
                Assert.Same(run.Game._gameStates.Tutorial, run.State);
                Model.RPG.Characters.Player player = CombatTests.Hero;

                Step(run, 0, "tutorial.welcome", null);
                Step(run, 1, "tutorial.move", null);
                // The player's y is read before the move so the next check can show that a north
                // swipe adds exactly 1, for example 4 becoming 5.
                int y = run.Game.GetDungeonFloor.GetLocalPlayer._position.y;
                run.Run("send TutorialMode SetSwipePositions N", "send TutorialMode MovePlayer", "wait 1");
                Assert.Equal(y + 1, run.Game.GetDungeonFloor.GetLocalPlayer._position.y);
                // These steps take indices 2, 3 and 4. Genius points climb to 1, 2, then 3 across
                // them, so the reset with 0 before each step does not undo earlier answers.
                string[] quizSteps = { "tutorial.fight", "tutorial.quiz", "tutorial.critical" };
                for (int i = 0; i < quizSteps.Length; i++)
                {
                    Step(run, 2 + i, quizSteps[i], "0", Quiz);
                    Assert.Same(run.Game._gameStates.Quiz, run.State);
                    run.Run(TapAnswer);
                    Assert.Same(run.Game._gameStates.Tutorial, run.State);
                    Assert.Equal(i + 1, player.Geniuspoints.Current);
                }
                Step(run, 5, "tutorial.hitpoints", "0", "send TutorialMode UpdateTooltips");
                Step(run, 6, "tutorial.geniuspoints", "1");
                // Resetting stats with 1 at this step leaves the player with no genius points.
                Assert.Equal(0, player.Geniuspoints.Current);
                // After a reset with 4 and a press on button 0, the player holds 2 genius points.
                Step(run, 7, "tutorial.skills", "4", "send TutorialMode SetButtonPosition 0", "send TutorialMode SendClickMessageToButton 0", "wait 2");
                Assert.Equal(2, player.Geniuspoints.Current);
                // Walking north in the chest step opens the upgrade state, and pressing button 1
                // there returns to the tutorial.
                Step(run, 8, "tutorial.chest", null, "send TutorialMode ResetChestPosition", "send TutorialMode SetSwipePositions N", "send TutorialMode MovePlayer", "wait 2");
                Assert.Same(run.Game._gameStates.Upgrade, run.State);
                run.Run("send TutorialMode SetButtonPosition 1", "send TutorialMode SendClickMessageToButton 1", "wait 2");
                Assert.Same(run.Game._gameStates.Tutorial, run.State);
                Step(run, 9, "tutorial.stairs", null);
                Step(run, 10, "tutorial.end", null);

                // Leaving the last display ends tutorial mode and opens recent package selection.
                run.Run("click FadeOutJumpToNextDisplay", "send TutorialMode ProceedToNextInfoDisplay", "wait 1");
                Assert.Same(run.Game._gameStates.RecentPackageSelection, run.State);
                Assert.False(run.Game.IsInTutorialMode);
            }
        }

        [Fact]
        public void TutorialWithoutItsPackageGoesOnToANewGame()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3");
                // Deletes the tutorial's package file before the menu starts the tutorial.
                File.Delete(Model.Quiz.QuizRemotePackagePool.GetFilename("#noizoo#"));
                run.Run("click OnMenuTutorial", "wait 1");
                // Without the package, TutorialPlayed becomes 2 and the game goes straight to
                // package selection, outside tutorial mode.
                Assert.Equal(2, GamePrefs.GetInt("TutorialPlayed"));
                Assert.Same(run.Game._gameStates.RecentPackageSelection, run.State);
                Assert.False(run.Game.IsInTutorialMode);
            }
        }

        /// <summary>Runs a step's events as the animator would, with Next first after the welcome, and checks its text.</summary>
        private static void Step(GameRun run, int index, string id, string stats, params string[] events)
        {
            // The welcome is the first display, so only later steps fade the previous display out
            // before advancing.
            if (index > 0)
            {
                run.Run("click FadeOutJumpToNextDisplay");
            }
            run.Run("send TutorialMode ProceedToNextInfoDisplay");
            if (stats != null)
            {
                run.Run("send TutorialMode ResetPlayerStats " + stats);
            }
            // The fade-in output is kept and joined with the events' output, so an error line from
            // either one fails the step.
            string output = run.Run("send TutorialMode FadeInComplete", "wait 0.5");
            // The headline must contain the localized header for the step id, for example
            // tutorial.move plus .header.
            Assert.Contains("Headline: " + Localization.Get(id + ".header"), run.Screen());
            output += run.Run(events);
            Assert.DoesNotContain("error:", output);
        }
    }
}
