/*
 * Starts the game through GameRun and checks the startup screen, moving between menus and back,
 * and quitting with its analytics and preference files. It also checks that settings take effect,
 * that the language falls back, that the chosen hero is kept between runs, that quiz progress can
 * be reset and that the credits scroll. Tests that need a second start pass the first run's data
 * folder to a new GameRun. The environment variable set for the language test is cleared in a
 * finally block.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 1, 2, 3, 17, 18 and 19: the start, the menus, quitting, settings, the hero's inn, reset and credits.</summary>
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
                Assert.Contains("button OnMenuNewGame \"New game\"", run.Screen());
                // Once startup is done, the game service is connected.
                Assert.Equal(UM_ConnectionState.CONNECTED, SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate);
            }
        }

        [Fact]
        public void MenuEntriesOpenTheirPanelsAndEscapeGoesBack()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3");
                // Each entry joins a button name and a screen heading with a colon, and Split(':')
                // separates them.
                foreach (string entry in new[] { "OnMenuSettings:[Settings]", "OnMenuCredits:[Credits]", "OnMenuHerosInn:[MenuHerosInn]" })
                {
                    string[] parts = entry.Split(':');
                    run.Run("click " + parts[0]);
                    Assert.Contains(parts[1], run.Screen());
                    run.Run("key Escape");
                    Assert.Same(run.Game._gameStates.Menu, run.State);
                }
                run.Run("click OnMenuSettings", "click OnSoundSelected");
                Assert.Contains("[SettingsSound]", run.Screen());
                run.Run("key Escape");
                Assert.Contains("[Settings]", run.Screen());
                // Escape on the main menu itself opens the quit question.
                run.Run("key Escape", "key Escape");
                Assert.Contains("[QuitGame]", run.Screen());
                run.Run("click QuitGameNo", "click OnMenuCredits");
                Assert.DoesNotContain("[QuitGame]", run.Screen());
                Assert.Contains("[Credits]", run.Screen());
                // Clicking a button that is not on screen yields an error line in the output
                // instead of an exception.
                Assert.Contains("error: no button Nothing on screen", run.Run("click Nothing"));
            }
        }

        [Fact]
        public void QuitSendsAnalyticsAndWritesPreferences()
        {
            using (GameRun run = new GameRun())
            {
                // The chosen HeroWarriorMale is stored as PlayerType 3 in init.json when the game
                // quits.
                run.Run("wait 3", "click OnMenuHerosInn", "click HeroWarriorMale", "key Escape", "key Escape", "click ApplicationQuit");
                Assert.True(Application.quitRequested);
                Assert.Contains("analytics gameplay ", run.Log);
                Assert.Contains("analytics framerate ", run.Log);
                string preferences = File.ReadAllText(Path.Combine(Application.persistentDataPath, "init.json"));
                Assert.Contains("\"PlayerType\":3", preferences);
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "progress", "progressal.dgp")));
            }
        }

        [Fact]
        public void SettingsChangeWhatTheGameReadsNext()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3", "click OnMenuSettings");
                Assert.Contains("button Difficulty0 \"Easy / [0000ff]:[-][ff0000][-]\" (green)", run.Screen());
                // Picking German also relabels the screen, as the German button texts below show.
                run.Run("click Difficulty2", "click OnGermanSelected", "wait 1");
                Assert.Equal("ui.difficulty.hard", run.Game.CurrentDifficulty._name);
                Assert.Equal("German", Core.Game.Language);
                Assert.Contains("button OnSoundSelected \"Ton\"", run.Screen());
                run.Run("click OnSoundSelected", "click VolumeMusic", "click VolumeSound", "click VolumeSound");
                Assert.Equal(0.75f, MasterAudio.PlaylistMasterVolume);
                Assert.Equal(0.5f, MasterAudio.MasterVolumeLevel);
                run.Run("key Escape");
                Assert.Contains("button Difficulty2 \"Schwer / [0000ff]:[-][ff0000][-]\" (green)", run.Screen());
                // Each click toggles one setting: the leaderboard goes off, the tutorial is marked
                // as played, and graphics detail brings hard shadows.
                run.Run("click OnMoreSettingsSelected", "click OnLeaderboardSelected", "click OnTutorialSelected", "click OnGraphicsDetailSelected");
                Assert.Contains("_leaderboardOn: Aus", run.Screen());
                Assert.Equal(0, GamePrefs.GetInt("LeaderboardOn", 1));
                Assert.Equal(1, GamePrefs.GetInt("TutorialPlayed", 0));
                Assert.Equal(LightShadows.Hard, GameObject.Find("Light and Shadow").GetComponent<Light>().shadows);
                // A second tutorial click turns it back on.
                run.Run("click OnTutorialSelected");
                Assert.Contains("_tutorialPlayType: An", run.Screen());
            }
        }

        [Fact]
        public void AnUnsupportedSystemLanguageFallsBackToEnglish()
        {
            // GAME_LANGUAGE sets the language the game starts with, and French is not supported.
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "French");
            try
            {
                using (GameRun run = new GameRun())
                {
                    run.Run("wait 3");
                    Assert.Equal("English", Core.Game.Language);
                    Assert.Contains("\"New game\"", run.Screen());
                }
            }
            finally
            {
                // Clearing the variable keeps later tests in the default language.
                Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
            }
        }

        [Fact]
        public void TheChosenHeroIsTheNextGamesHero()
        {
            string folder;
            using (GameRun run = new GameRun())
            {
                folder = run._dataFolder;
                run.Run("wait 3", "click OnMenuHerosInn", "click HeroOwlFighterFemale", "wait 1", "key Escape", "key Escape", "click ApplicationQuit");
            }
            using (GameRun run = new GameRun(folder))
            {
                run.Run("wait 3");
                Assert.Equal(Core.Game.Settings.PlayerType.OwlFighterFemale, run.Game._settings._playerType);
            }
        }

        [Fact]
        public void ResetRemovesQuizProgressAndCreditsOpenTheirLinks()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3");
                string progress = Path.Combine(Application.persistentDataPath, "progress", "progress.[DGP]animals.dgp");
                // A progress file for the animals package is written first, so the reset has a
                // file to remove.
                File.WriteAllText(progress, "qcp>");
                run.Run("click OnMenuSettings", "click OnMoreSettingsSelected", "click OnResetButtonPressed", "click ResetYes");
                Assert.False(File.Exists(progress));
                Assert.Contains("All quiz progress is reset.", run.Screen());
                run.Run("key Escape", "key Escape", "click OnMenuCredits", "wait 1");
                Assert.Contains("Thank you for playing!", run.Screen());
                // The text scrolls up.
                Transform label = GameObject.Find("CreditText").GetComponent<View.ScrollCreditTextPanel>()._label.transform;
                // The label's height is recorded before the wait so it can be compared afterwards.
                float start = label.position.y;
                run.Run("wait 3");
                Assert.True(label.position.y > start);
                // Clicking Facebook logs an OpenURL line with the page's address.
                Assert.Contains("OpenURL https://example.org/quiz-dungeon/facebook\n", run.Run("click Facebook"));
            }
        }
    }
}
