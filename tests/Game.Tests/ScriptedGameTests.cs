using Xunit;

namespace Game.Tests
{
    /// <summary>The README's scripted game, host/game.txt, plays from the menu to the final result.</summary>
    public class ScriptedGameTests
    {
        [Fact]
        public void TheScriptedGameReachesTheFinalResultAndTheMenu()
        {
            using (GameRun run = new GameRun(null, 3))
            {
                string output = run.Run(GameRun.Script("game.txt"));
                Assert.Contains("[FirstEncounter]", output);
                Assert.Contains("button Answer0 \"Italy\" (red)", output);
                Assert.Contains("[FinalResult]\n  Score: 0\n  Floor: 1\n  AnimalsFreed: 0", output);
                Assert.Contains("[FinalResultAdvanced]", output);
                Assert.Same(run.Game._gameStates.Menu, run.State);
            }
        }
    }
}
