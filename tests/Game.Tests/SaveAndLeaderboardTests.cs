/*
 * Plays packages through GameRun to check three things: the final result sends the score to the
 * leaderboard, a sign-in timeout or the leaderboard setting stops the sending, and saves are
 * written on focus loss, resumed and removed. The helpers set up each situation. Defeat empties
 * the hero's hit points and makes the moves that end the game. FreeAnAnimal gives skills and kills
 * a solid beast so that the score rises. Describe turns the hero and the floor into a string that
 * two runs can compare. SaveFile gives the path of the save inside a run's data folder, which the
 * tests check for.
 */
using System.IO;
using System.Linq;
using Model.RPG.Characters;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 15, 16 and 25: the leaderboard of the final result, saving and resuming a game, all leaderboards.</summary>
    public class SaveAndLeaderboardTests
    {
        /// <summary>The hero falls: one more move ends the turn, and the final result follows.</summary>
        private static string Defeat(GameRun run)
        {
            Player hero = CombatTests.Hero;
            // Adding minus the current value brings the hit points to zero, whatever they were.
            hero.Hitpoints.Add(-hero.Hitpoints.Current);
            // The returned output of these commands is the text the tests search for the
            // leaderboard entry.
            return run.Run("swipe left", "swipe right", "wait 6");
        }

        /// <summary>The hero gets Firebolt and Fifty-fifty as a chest would give them, and a monster falls to him as to a bolt: the animal is freed and scores.</summary>
        private static void FreeAnAnimal(GameRun run)
        {
            CombatTests.Give(run, "UpgradeAddDSFirebolt", "UpgradeAddQSFiftyFiftySkill");
            Player hero = CombatTests.Hero;
            // This takes the first beast whose character is solid. First throws if the floor has
            // none.
            Character beast = run.Game.GetDungeonFloor.GetBeasts.First(b => b._character.IsSolid)._character;
            beast.Hitpoints.Add(-beast.Hitpoints.Current);
            // SetEnemyDead is called directly after the hit points reach zero, in place of casting
            // Firebolt.
            hero.SetEnemyDead(beast);
            run.Run("wait 1");
            Assert.True(hero.Score > 0);
        }

        /// <summary>What a save must keep: the hero's points, score and skills, and each monster and item on the floor.</summary>
        private static string Describe(GameRun run)
        {
            Player hero = CombatTests.Hero;
            Model.Dungeon.DungeonFloor floor = run.Game.GetDungeonFloor;
            // The string holds hit points, genius points, score, freed count and skill asset
            // names, then each beast's name, position and hit points, then each item's type and
            // position, and finally the map. Any difference after resume changes it.
            return hero.Hitpoints + " " + hero.Geniuspoints + " " + hero.Score + " " + hero.AnimalsFreed + " "
                + string.Join(",", hero._dungeonSkills.Concat(hero._questionSkills).Select(s => s.AssetName)) + "\n"
                + string.Join(",", floor.GetBeasts.Select(b => b._character.Name + b._position + b._character.Hitpoints)) + "\n"
                + string.Join(",", floor.GetItems.Select(i => i._item.Type.ToString() + i._position)) + "\n" + run.Run("map");
        }

        internal static string SaveFile(string folder)
        {
            // This is the save of slot 0 for English; the file name carries the language and the
            // slot number.
            return Path.Combine(folder, "persistent", "GameData", "progress.English.0.dgp");
        }

        [Fact]
        public void TheFinalResultSubmitsTheScoreAndRankingsShowTheBoard()
        {
            using (GameRun run = new GameRun())
            {
                PackageTests.Play(run, PackageTests.Capitals, 2);
                // The difficulty was raised twice, to Hard. _packageWithLeaderboard names
                // capitals, the board that receives the score.
                Assert.Equal("capitals", run.Game._packageWithLeaderboard);
                FreeAnAnimal(run);
                string shown = Defeat(run);
                // This is the line the leaderboard prints for the hero's score at the moment of
                // defeat.
                string entry = "Leaderboard capitals: Player " + CombatTests.Hero.Score + "\n";
                Assert.Contains("[FinalResult]", run.Screen());
                Assert.Contains(entry, shown);
                Assert.True(run.Game.WasGameScoreSent);
                // The same entry appears in the rankings shown from the final result.
                Assert.Contains(entry, run.Run("click OnRankings", "wait 1"));
                // Signed in, the menu shows every board.
                Assert.Contains(entry, run.Run("click OnFinishCurrentGame", "wait 3", "click OnShowAllLeaderboards"));
            }
        }

        [Fact]
        public void WhenTheSignInRunsOutOfTimeTheScoreIsNotSentAndRankingsStopTrying()
        {
            using (GameRun run = new GameRun())
            {
                // Each sign-in runs out of time before the service answers.
                run.Game._gameServiceLogin._timeOut = 0.1f;
                PackageTests.Play(run, PackageTests.Capitals, 2);
                Defeat(run);
                Assert.Contains("[FinalResult]", run.Screen());
                Assert.False(run.Game.WasGameScoreSent);
                Assert.Equal("The score could not be sent.", run.Game._contentManager._serverMessage._popUpMessage.GetComponentInChildren<UILabel>(true).text);
                run.Run("click OnRankings", "wait 6");
                // After six seconds the ranking panel is disabled instead of still waiting for the
                // service.
                Assert.False(run.Game._guiPlayerRanking.enabled);
            }
        }

        [Fact]
        public void WithoutASignInAllLeaderboardsSayNoConnectionUntilTheLeaderboardSignsIn()
        {
            string folder;
            using (GameRun run = new GameRun())
            {
                folder = run._dataFolder;
                // The leaderboard is turned off before quitting, so the setting is stored for the
                // next run in the same folder.
                run.Run("wait 3", "click OnMenuSettings", "click OnMoreSettingsSelected", "click OnLeaderboardSelected", "key Escape", "key Escape", "key Escape", "click ApplicationQuit");
            }
            using (GameRun run = new GameRun(folder))
            {
                // Started with the leaderboard off: not signed in.
                Assert.DoesNotContain("\nLeaderboard", run.Run("wait 3", "click OnShowAllLeaderboards"));
                Assert.Contains("No connection to the game service.", run.Screen());
                // Turning the leaderboard back on signs in, and the boards then show that there
                // are no scores yet.
                run.Run("wait 2", "click OnMenuSettings", "click OnMoreSettingsSelected", "click OnLeaderboardSelected", "wait 1", "key Escape", "key Escape");
                Assert.Contains("Leaderboards: (no scores)", run.Run("click OnShowAllLeaderboards"));
            }
        }

        [Fact]
        public void WithTheLeaderboardOffNothingIsSentOrShown()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3", "click OnMenuSettings", "click OnMoreSettingsSelected", "click OnLeaderboardSelected", "key Escape", "key Escape");
                // GamePrefs reads 0 for off; the default of 1 would come back only if the key were
                // missing.
                Assert.Equal(0, GamePrefs.GetInt("LeaderboardOn", 1));
                PackageTests.Play(run, PackageTests.Capitals, 2);
                FreeAnAnimal(run);
                // The output of the defeat and of the rankings click is joined, so neither may
                // mention a leaderboard.
                string shown = Defeat(run) + run.Run("click OnRankings", "wait 6");
                Assert.Contains("[FinalResult]", run.Screen());
                Assert.False(run.Game.WasGameScoreSent);
                Assert.DoesNotContain("Leaderboard", shown);
            }
        }

        [Fact]
        public void FocusOffSavesAndResumeContinuesTheSameFloorAndHero()
        {
            string folder, hero;
            using (GameRun run = new GameRun())
            {
                folder = run._dataFolder;
                PackageTests.Play(run, PackageTests.Capitals, 1);
                FreeAnAnimal(run);
                // Hit points and genius points are changed so the saved values differ from those
                // of a fresh hero.
                CombatTests.Hero.Hitpoints.Add(-1);
                CombatTests.Hero.Geniuspoints.Add(2);
                run.Run("focus off");
                // The state is described after saving, as the state the resume must reproduce.
                hero = Describe(run);
                Assert.Equal("[DGP:capitals", MasterManager.GameData.GetGameSlotPackageID(0));
                Assert.Equal("", MasterManager.GameData.GetGameSlotPackageID(1));
                run.Run("focus on");
                // Regaining focus removes the save file, so a second focus off is needed to write
                // it again before the run ends.
                Assert.False(File.Exists(SaveFile(folder)));
                run.Run("focus off");
            }
            using (GameRun run = new GameRun(folder))
            {
                run.Run("wait 3", "click OnResumePressed", "wait 2");
                Assert.Contains("[PackageProgressResume]\n  Topic: Capitals of Europe\n  Difficulty: Normal", run.Screen());
                run.Run("click OnPlayButtonPressed", "wait 3");
                Assert.Same(run.Game._gameStates.Explore, run.State);
                Assert.Equal(hero, Describe(run));
                // Resuming also removes the save file.
                Assert.False(File.Exists(SaveFile(folder)));
            }
        }

        [Fact]
        public void FinishSavesAndABrokenSaveIsDeletedAndNotOfferedAgain()
        {
            using (GameRun run = new GameRun())
            {
                PackageTests.Play(run, PackageTests.Capitals, 0);
                // The game is left through the pack's quit and finish buttons, which save it, and
                // the menu then offers Resume.
                run.Run("click OnExploreOpenPack", "wait 1", "click OnQuitGamePressed", "click OnFinishCurrentGame", "wait 1");
                Assert.Same(run.Game._gameStates.Menu, run.State);
                Assert.Contains("button OnResumePressed", run.Screen());
                string save = SaveFile(run._dataFolder);
                // The content is replaced, but the old write time is restored, so only the content
                // differs from what the game wrote.
                System.DateTime written = File.GetLastWriteTime(save);
                File.WriteAllBytes(save, new byte[64]);
                File.SetLastWriteTime(save, written);
                run.Run("click OnResumePressed", "wait 1");
                Assert.Same(run.Game._gameStates.Menu, run.State);
                // The damaged save is deleted, and its folder is left empty.
                Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(save)));
                // Leaving Settings rebuilds the menu, which now has no Resume button.
                run.Run("click OnMenuSettings", "key Escape", "wait 1");
                Assert.Contains("button OnMenuNewGame", run.Screen());
                Assert.DoesNotContain("OnResumePressed", run.Screen());
            }
        }

        [Fact]
        public void TutorialAndDefeatedGamesAreNotSaved()
        {
            using (GameRun run = new GameRun())
            {
                // With the tutorial setting untouched, New Game leads into the tutorial, even
                // after the intro is skipped.
                run.Run("wait 3", "click OnMenuNewGame", "wait 1", "click OnSkipButtonPressed", "wait 3");
                Assert.Same(run.Game._gameStates.Tutorial, run.State);
                run.Run("focus off");
                Assert.False(File.Exists(SaveFile(run._dataFolder)));
            }
            using (GameRun run = new GameRun())
            {
                PackageTests.Play(run, PackageTests.Capitals, 0);
                run.Run("focus off");
                // A package game is saved on focus loss, unlike the tutorial above.
                Assert.True(File.Exists(SaveFile(run._dataFolder)));
                Defeat(run);
                Assert.Same(run.Game._gameStates.FinalResult, run.State);
                // Defeat deletes the save that was written just before.
                Assert.False(File.Exists(SaveFile(run._dataFolder)));
                run.Run("focus off", "click OnFinishCurrentGame", "wait 1");
                Assert.False(File.Exists(SaveFile(run._dataFolder)));
                Assert.DoesNotContain("OnResumePressed", run.Screen());
            }
        }
    }
}
