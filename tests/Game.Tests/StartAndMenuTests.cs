using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 1 and 2: the start, the main menu and back.</summary>
    public class StartAndMenuTests
    {
        [Fact]
        public void StartShowsStartupThenMainMenu()
        {
            using (GameRun run = new GameRun())
            {
                Assert.Contains("[Startup]", run.Screen());
                run.Run("wait 3");
                Assert.Same(run.Game._gameStates.Menu, run.State);
                Assert.Contains("button OnMenuNewGame", run.Screen());
            }
        }
    }
}
