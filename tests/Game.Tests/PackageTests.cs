using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 5, 20 and 21: choosing a package and starting, the package server's content, flashcard sets by id.</summary>
    public class PackageTests
    {
        /// <summary>Tutorial off, New Game, all topics, into a topic: the steps of host/newgame.txt.</summary>
        public static readonly string[] ToTopics = { "wait 3", "click OnMenuSettings", "click OnMoreSettingsSelected", "click OnTutorialSelected", "key Escape", "key Escape", "click OnMenuNewGame", "wait 1", "click *", "wait 1" };

        [Fact]
        public void NewGameDownloadsAServerPackageAndExploresItsFirstFloor()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(ToTopics);
                run.Run("click [TPC:Geography", "wait 1", "click [DGP:capitals", "wait 2");
                Assert.Same(run.Game._gameStates.PackageProgressStart, run.State);
                Assert.True(File.Exists(Path.Combine(run._dataFolder, "persistent", "ContentData", "DGSP", "package.capitals.dgp")));
                Assert.Contains("Topic: Capitals of Europe", run.Screen());
                Assert.Contains("Difficulty: Easy", run.Screen());
                run.Run("click OnChangeDifficultyInc", "click OnChangeDifficultyInc");
                Assert.Contains("Difficulty: Hard", run.Screen());
                run.Run("click OnChangeDifficultyDec", "click OnResetProgress", "click OnPlayPressed", "wait 3");
                Assert.Same(run.Game._gameStates.Explore, run.State);
                Assert.Equal(1, run.Game._settings._difficultyIndex);
                Assert.Equal("Capitals of Europe", MasterManager.Quiz.GetLoadedPackageName);
                Assert.Contains("floor 1", run.Run("map"));
            }
        }
    }
}
