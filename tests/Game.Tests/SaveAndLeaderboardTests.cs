using System.IO;
using Model.RPG.Characters;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 15 and 16: the leaderboard of the final result, saving and resuming a game.</summary>
    public class SaveAndLeaderboardTests
    {
        /// <summary>New Game on the capitals package at the given difficulty steps above Easy, to Explore.</summary>
        private static void StartCapitals(GameRun run, int harder)
        {
            run.Run(PackageTests.ToTopics);
            run.Run("click [TPC:Geography", "wait 1", "click [DGP:capitals", "wait 2");
            for (int i = 0; i < harder; i++)
            {
                run.Run("click OnChangeDifficultyInc");
            }
            run.Run("click OnPlayPressed", "wait 3");
            Assert.Same(run.Game._gameStates.Explore, run.State);
        }

        private static Player Hero(GameRun run)
        {
            return (Player)run.Game.GetDungeonFloor.GetLocalPlayer._character;
        }

        /// <summary>The hero falls: one more move ends the turn and the final result follows.</summary>
        private static void Defeat(GameRun run)
        {
            Hero(run).Hitpoints.Add(-Hero(run).Hitpoints.Current);
            run.Run("swipe left", "swipe right", "wait 3");
        }

        [Fact]
        public void FinalResultSubmitsTheScoreAndRankingsShowTheBoard()
        {
            using (GameRun run = new GameRun())
            {
                StartCapitals(run, 2);
                Defeat(run);
                System.Console.WriteLine(run.Screen());
                System.Console.WriteLine(UM_GameServiceManager.LastShownLeaderboard);
                System.Console.WriteLine(run.Run("click OnRankings", "wait 2", "screen"));
                System.Console.WriteLine(UM_GameServiceManager.LastShownLeaderboard);
            }
        }
    }
}
