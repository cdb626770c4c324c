/*
 * Drives the game through scripted command strings to check how server packages are chosen and
 * downloaded, what the topic tree shows, how flashcard sets typed by id are installed and deleted,
 * and how progress carries over between runs. Each test builds a GameRun in a using block and
 * feeds it commands such as click, key, wait and swipe. It then asserts on the run's state, its
 * screen text and the files under its data folder. ToTopics, Capitals and ToKeypad are shared
 * command sequences, and Play chains ToTopics with a package sequence for the save tests as well.
 * Tests that edit served data files write them back in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;
using Gui.Menu.Package;
using MathExtension;
using Model.Dungeon;
using Model.Quiz;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 5, 20 and 21: choosing a package and starting, the package server's content, flashcard sets by id.</summary>
    public class PackageTests
    {
        /// <summary>Tutorial off, New Game, all topics, into a topic: the steps of host/newgame.txt.</summary>
        public static readonly string[] ToTopics = { "wait 3", "click OnMenuSettings", "click OnMoreSettingsSelected", "click OnTutorialSelected", "key Escape", "key Escape", "click OnMenuNewGame", "wait 1", "click *", "wait 1" };

        /// <summary>From all topics to the start view of the package "capitals".</summary>
        internal static readonly string[] Capitals = { "click [TPC:Geography", "wait 1", "click [DGP:capitals", "wait 2" };

        /// <summary>New Game on a package (the commands from all topics to its start view), the difficulty raised harder times from Easy, Play.</summary>
        internal static void Play(GameRun run, string[] package, int harder = 0)
        {
            // Every caller starts from the same place: tutorial off and the list of all topics
            // open.
            run.Run(ToTopics);
            run.Run(package);
            // With harder at 0 the loop is skipped and the game starts on Easy. One step gives
            // Normal, as the resume test expects, and two give Hard, as the download test shows.
            for (int i = 0; i < harder; i++)
            {
                run.Run("click OnChangeDifficultyInc");
            }
            run.Run("click OnPlayPressed", "wait 3");
            // Asserting Explore here means each caller of Play continues from the explore state,
            // and a failed start fails inside Play itself.
            Assert.Same(run.Game._gameStates.Explore, run.State);
        }

        [Fact]
        public void NewGameDownloadsAServerPackageAndExploresItsFirstFloor()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(ToTopics);
                run.Run(Capitals);
                // Clicking the package row downloads it and opens its start view. The file is
                // stored under persistent/ContentData/DGSP and named after the package id.
                Assert.Same(run.Game._gameStates.PackageProgressStart, run.State);
                Assert.True(File.Exists(Path.Combine(run._dataFolder, "persistent", "ContentData", "DGSP", "package.capitals.dgp")));
                Assert.Contains("Topic: Capitals of Europe", run.Screen());
                Assert.Contains("Difficulty: Easy", run.Screen());
                // Two increments from Easy reach Hard. The single decrement below then leaves
                // Normal.
                run.Run("click OnChangeDifficultyInc", "click OnChangeDifficultyInc");
                Assert.Contains("Difficulty: Hard", run.Screen());
                run.Run("click OnChangeDifficultyDec", "click OnResetProgress", "click OnPlayPressed", "wait 3");
                Assert.Same(run.Game._gameStates.Explore, run.State);
                // Index 1 is Normal: Easy is 0, two increments give 2, and one decrement gives 1
                // again.
                Assert.Equal(1, run.Game._settings._difficultyIndex);
                Assert.Equal("Capitals of Europe", MasterManager.Quiz.GetLoadedPackageName);
                Assert.Contains("floor 1", run.Run("map"));
                // The first text is edited in memory and the package is then reloaded. The
                // equality check shows that ReloadPackage reads the package again instead of
                // keeping the edited copy.
                string first = MasterManager.Quiz.CurrentPackage.Texts[0];
                MasterManager.Quiz.CurrentPackage.Texts[0] = "changed";
                MasterManager.Quiz.ReloadPackage();
                Assert.Equal(first, MasterManager.Quiz.CurrentPackage.Texts[0]);
            }
        }

        /// <summary>Settings, the flashcard install (its server answers), the info pages closed, the ID keypad opened.</summary>
        private static readonly string[] ToKeypad = { "wait 3", "click OnMenuSettings", "click OnQuizletInstall", "wait 1", "click OnQuizletHideInfo", "click OnQuizletHideInfo", "wait 1", "click leftadd" };

        [Fact]
        public void FlashcardSetTypedByIdIsInstalledListedAndDeleted()
        {
            using (GameRun run = new GameRun())
            {
                // The install screen opens only after its server check succeeds. The
                // stopped-server test shows the other case.
                run.Run(ToKeypad);
                Assert.Same(run.Game._gameStates.QuizletInstall, run.State);
                // Key1, Key0, Key0 and Key3 type 1003. KeyDelete removes the 3 and Key2 adds a 2,
                // so the typed ID is 1002.
                run.Run("click Key1", "click Key0", "click Key0", "click Key3", "click KeyDelete", "click Key2");
                Assert.Contains("ID: 1002", run.Screen());
                // KeySearch submits the typed ID. The half-second wait gives the download time to
                // finish before the screen is read.
                run.Run("click KeySearch", "wait 0.5");
                Assert.Contains("The set is installed.", run.Screen());
                Assert.Contains("button [quizlet:1002 \"Sky: planets and the moon\"", run.Screen());
                Assert.Equal("CloudDownload", Row("[quizlet:1002")._backgroundCircle.spriteName);
                // GetFilename maps the package id, with its [quizlet: prefix, to the installed
                // file, so the same path serves to check both install and delete.
                string file = Model.Quiz.QuizQuizletPackagePool.GetFilename("[quizlet:1002");
                Assert.True(File.Exists(file));
                // The row's Delete button is named Delete followed by the package id, and it
                // removes both the listing and the file.
                run.Run("wait 2", "click Delete[quizlet:1002", "wait 0.5");
                Assert.DoesNotContain("[quizlet:1002", run.Screen());
                Assert.False(File.Exists(file));
                // Back in Settings, the server check's notice is gone with its box.
                run.Run("key Escape", "wait 1");
                Assert.Contains("[Settings]", run.Screen());
                Assert.DoesNotContain("Checking the server", run.Screen());
            }
        }

        [Fact]
        public void FlashcardIdsTooSmallUnknownOrEmptyAreRefusedAndAnInstalledSetDownloadsAgain()
        {
            using (GameRun run = new GameRun())
            {
                run.Run(ToKeypad);
                // Searching with nothing typed is answered like an unknown ID.
                run.Run("click KeySearch", "wait 0.5");
                Assert.Contains("No set has this ID.", run.Screen());
                // 99 is an ID that no set has, so the message repeats.
                run.Run("wait 2", "click leftadd", "click Key9", "click Key9", "click KeySearch", "wait 0.5");
                Assert.Contains("No set has this ID.", run.Screen());
                // This is the keyboard path: Alpha keys type the digits and Return searches, like
                // KeySearch. Set 1003 is answered with the too-few-cards message.
                run.Run("wait 2", "click leftadd", "key Alpha1", "key Alpha0", "key Alpha0", "key Alpha3", "key Return", "wait 0.5");
                Assert.Contains("Too few cards: a package needs at least four.", run.Screen());
                // The file of set 1003 is removed from disk while its row stays listed. Clicking
                // the row must then fetch the set again.
                string file = Model.Quiz.QuizQuizletPackagePool.GetFilename("[quizlet:1003");
                File.Delete(file);
                run.Run("wait 2", "click [quizlet:1003", "wait 0.5");
                Assert.True(File.Exists(file));
                run.Run("wait 2", "click Delete[quizlet:1003", "wait 0.5");
                // IsPackageInstalled takes the bare id, without the [quizlet: prefix that
                // GetFilename and the buttons use.
                Assert.False(MasterManager.Packages.QuizletPackagePool.IsPackageInstalled("1003"));
            }
        }

        /// <summary>A set of four cards on the flashcard stand-in, the first with an image at that url, for the test to delete.</summary>
        private static string FlashcardSet(string id, string imageUrl)
        {
            // The set is written into the data/flashcards/2.0/sets folder under the test's base
            // directory and named by its id, so that a search for the id finds it.
            string file = Path.Combine(AppContext.BaseDirectory, "data", "flashcards", "2.0", "sets", id + ".json");
            // The JSON holds four terms, the minimum the too-few-cards message asks for. Only the
            // first term has an image, with the given url and a 16 by 16 size.
            File.WriteAllText(file, "{\"id\":" + id + ",\"title\":\"Set " + id + "\",\"terms\":[{\"term\":\"moon\",\"definition\":\"der Mond\",\"image\":{\"url\":\"" + imageUrl
                + "\",\"width\":16,\"height\":16}},{\"term\":\"sun\",\"definition\":\"die Sonne\"},{\"term\":\"star\",\"definition\":\"der Stern\"},{\"term\":\"sky\",\"definition\":\"der Himmel\"}]}");
            return file;
        }

        [Fact]
        public void AFlashcardSetWhoseImagesAllFailIsNotInstalledAndOneWithAJpegImageIs()
        {
            // Set 1008 points at an image file that does not exist, so its only image fails.
            string lost = FlashcardSet("1008", "images/gone.png");
            string jpeg = FlashcardSet("1009", "images/moon.jpeg");
            string image = Path.Combine(AppContext.BaseDirectory, "data", "flashcards", "images", "moon.jpeg");
            // moon.jpeg is moon.png copied under another extension; overwrite is true, so
            // leftovers from an earlier run do not stop the copy. Set 1009 uses this image.
            File.Copy(Path.ChangeExtension(image, ".png"), image, true);
            try
            {
                using (GameRun run = new GameRun())
                {
                    run.Run(ToKeypad);
                    // Searching for 1008 must give no install message and leave the set not
                    // installed.
                    run.Run("click Key1", "click Key0", "click Key0", "click Key8", "click KeySearch", "wait 0.5");
                    Assert.DoesNotContain("The set is installed.", run.Screen());
                    Assert.False(MasterManager.Packages.QuizletPackagePool.IsPackageInstalled("1008"));
                    // Here the same keypad steps are used for 1009, whose image can be fetched.
                    run.Run("wait 2", "click leftadd", "click Key1", "click Key0", "click Key0", "click Key9", "click KeySearch", "wait 0.5");
                    Assert.Contains("The set is installed.", run.Screen());
                }
            }
            finally
            {
                // The finally block removes both set files and the copied image even when an
                // assertion fails, so later tests do not find them.
                File.Delete(lost);
                File.Delete(jpeg);
                File.Delete(image);
            }
        }

        private static string ServerFolder
        {
            // The path is derived from where the remote pool stores the capitals package, so the
            // tests look in the same folder the pool writes its lists to.
            get { return Path.GetDirectoryName(QuizRemotePackagePool.GetFilename("[DGP:capitals")); }
        }

        /// <summary>The package row the topic tree shows for the package id.</summary>
        private static GuiPackageWidget Row(string packageId)
        {
            // Every live GuiPackageWidget is searched, and rows without a progress button are
            // skipped. Array.Find returns null when no row matches, and the caller's field access
            // then throws.
            return Array.Find(UnityEngine.Object.FindObjectsOfType<GuiPackageWidget>(), w => w._packageProgressButton != null && w._packageProgressButton._packageId == packageId);
        }

        [Fact]
        public void ServerListsAreStoredAndTheTopicTreeShowsTheServersPackages()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3");
                // After startup the three server lists are already stored in the server folder.
                // The file name is passed as the assertion message, so a failure shows which list
                // is missing.
                foreach (string file in new[] { "babel.dgp", "leaderboard.dgp", "content-English.dgp" })
                {
                    Assert.True(File.Exists(Path.Combine(ServerFolder, file)), file);
                }
                // a list that cannot be written is not reported as saved
                Adapter.Server.PackageServerAdapter server = Adapter.MasterAdapter.PackageServer;
                // The parent folder "missing" does not exist. ThrowsAny accepts any exception
                // type.
                Assert.ThrowsAny<Exception>(() => server.DownloadAndSaveServerContent(Path.Combine(ServerFolder, "missing", "babel.dgp"), server.GetDownloadBabelAddress(), 1));
                // The English content list is deleted, and opening the topics must download it
                // again.
                File.Delete(Path.Combine(ServerFolder, "content-English.dgp"));
                run.Run(ToTopics);
                Assert.True(File.Exists(Path.Combine(ServerFolder, "content-English.dgp")));
                Assert.Contains("button [TPC:Geography \"Geography\"", run.Screen());
                // German is a subtopic of Languages, so two clicks reach its packages.
                run.Run("click [TPC:Languages", "wait 1", "click [TPC:German", "wait 1");
                Assert.Contains("button [DGP:animals \"Animals in German\"", run.Screen());
                Assert.Contains("button [DGP:numbers \"Numbers in German\"", run.Screen());
                // Two back presses go up from German and from Languages to the root. Then the
                // capitals start view is opened and its attribution page shown.
                run.Run("click OnBackTopicPop", "wait 1", "click OnBackTopicPop", "wait 1", "click [TPC:Geography", "wait 1", "click [DGP:capitals", "wait 2", "click OnAttributionPressed", "wait 0.5");
                Assert.Contains("Attributions: common knowledge", run.Screen());
            }
        }

        [Fact]
        public void ADamagedOrUnreadableBabelFileLeavesTheLanguages()
        {
            using (GameRun run = new GameRun())
            {
                // The wait lets startup store babel.dgp before the test overwrites it.
                run.Run("wait 3");
                // A file that does not decode: the bundled list stays.
                File.WriteAllBytes(Path.Combine(ServerFolder, "babel.dgp"), new byte[64]);
                // The check runs right after the bad file is written, so the languages already
                // known must survive it.
                Assert.True(Tools.Languages.LanguageSupport.SupportsLanguage("German"));
                // Decoded but not JSON: the file is deleted and the server's list loaded again.
                Tools.Languages.LanguageSupport.UpdateBabel(System.Text.Encoding.UTF8.GetBytes("not json"));
                Assert.True(Tools.Languages.LanguageSupport.SupportsLanguage("German"));
            }
        }

        [Fact]
        public void AFreshServerPoolFillsItsListBeforeTellingItsListeners()
        {
            using (GameRun run = new GameRun())
            {
                run.Run("wait 3");
                // The private static _downloadPath is set to null through reflection, so the new
                // pool starts without a stored path.
                typeof(QuizRemotePackagePool).GetField("_downloadPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                var pool = new QuizRemotePackagePool();
                int listed = -1;
                // The listener records the count at the moment it is called. If it never fires, -1
                // remains, and that also fails the NotEqual check.
                pool.PackageListChangedHook += () => listed = pool.PackageList.GetPackages.Count;
                pool.RefreshPackagesList();
                Assert.NotEqual(0, listed);
                // Equal counts show the list was already filled when the hook ran.
                Assert.Equal(pool.PackageList.GetPackages.Count, listed);
            }
        }

        [Fact]
        public void APackageWhoseVersionChangedOnTheServerDownloadsAgain()
        {
            string data = Path.Combine(AppContext.BaseDirectory, "data", "server");
            string content = Path.Combine(data, "content", "content-English.txt");
            string babel = Path.Combine(data, "babel.json");
            // Both served files are read first so that the finally block can write them back.
            string oldContent = File.ReadAllText(content);
            string oldBabel = File.ReadAllText(babel);
            try
            {
                string folder;
                using (GameRun run = new GameRun())
                {
                    run.Run(ToTopics);
                    run.Run(Capitals);
                    // Right after the download, the local copy matches the server, so there is no
                    // new content.
                    Assert.False(MasterManager.Packages.RemotePackagePool.CheckNewContent("[DGP:capitals"));
                    // The data folder is kept so that the second run starts with the downloaded
                    // package.
                    folder = run._dataFolder;
                }
                // The version field of the capitals entry in the content list changes from 1 to 2.
                File.WriteAllText(content, oldContent.Replace("|capitals|Capitals of Europe|1|", "|capitals|Capitals of Europe|2|"));
                // The English entry in babel.json also moves from vid 1 to vid 2.
                File.WriteAllText(babel, oldBabel.Replace("{\"vid\":1,\"iso\":\"en\"", "{\"vid\":2,\"iso\":\"en\""));
                using (GameRun run = new GameRun(folder))
                {
                    run.Run(ToTopics);
                    Assert.True(MasterManager.Packages.RemotePackagePool.CheckNewContent("[DGP:capitals"));
                    run.Run("click [TPC:Geography", "wait 1");
                    // The row shows the CloudSync sprite for a package whose server version is
                    // newer than the stored one.
                    Assert.Equal("CloudSync", Row("[DGP:capitals")._backgroundCircle.spriteName);
                    run.Run("click [DGP:capitals", "wait 2");
                    Assert.Same(run.Game._gameStates.PackageProgressStart, run.State);
                    // Opening the package fetches version 2, so CheckNewContent is false again.
                    Assert.False(MasterManager.Packages.RemotePackagePool.CheckNewContent("[DGP:capitals"));
                }
            }
            finally
            {
                File.WriteAllText(content, oldContent);
                File.WriteAllText(babel, oldBabel);
            }
        }

        [Fact]
        public void WithTheServerStoppedTheGameSaysSoAndStaysOnTheMenu()
        {
            // ContentServerRun is static, so the finally block restarts it for the other tests
            // even when an assertion fails.
            ContentServerRun.Stop();
            try
            {
                using (GameRun run = new GameRun())
                {
                    run.Run("wait 1");
                    Assert.Contains("Label: The server cannot be reached.", run.Screen());
                    // These are the ToTopics steps up to New Game, with shorter waits.
                    run.Run("wait 4", "click OnMenuSettings", "click OnMoreSettingsSelected", "click OnTutorialSelected", "key Escape", "key Escape", "click OnMenuNewGame", "wait 0.5");
                    Assert.Contains("Label: The server cannot be reached.", run.Screen());
                    run.Run("wait 3");
                    Assert.Same(run.Game._gameStates.Menu, run.State);
                    // The flashcard install checks its server first and stays in Settings.
                    run.Run("click OnMenuSettings", "click OnQuizletInstall", "wait 1");
                    Assert.Same(run.Game._gameStates.Settings, run.State);
                    Assert.Contains("_serverInfoLabel: The server cannot be reached.", run.Screen());
                }
            }
            finally
            {
                ContentServerRun.Restart();
            }
        }

        [Fact]
        public void ALearnedCardShowsAsProgressInTheTreeAndInTheReviewWhoseFinishPlays()
        {
            string folder;
            using (GameRun run = new GameRun())
            {
                // A card-bringing monster next to the hero, a swipe into it: its card joins the pool; focus off saves.
                Play(run, Capitals);
                DungeonFloor floor = run.Game.GetDungeonFloor;
                // Maki is spawned in a random room and then brought next to the hero in each
                // round.
                DungeonCharacter maki = floor.CreateCharacterInRandomRoom(CharacterWorld.Beast("Maki"));
                // There are at most ten swipes, and the loop ends as soon as a swipe takes the
                // game out of Explore.
                for (int i = 0; i < 10 && run.State == run.Game._gameStates.Explore; i++)
                {
                    int2 hero = floor.GetLocalPlayer._position;
                    // When AbsLength of the difference is not 1, Maki is moved to the first
                    // direction from the hero, in int2.Directions order, that ExploreTests.Free
                    // accepts. UpdateVisibility then refreshes the view.
                    if ((maki._position - hero).AbsLength != 1)
                    {
                        floor.MoveCharacterToPositionWithoutTurn(maki, hero + Array.Find(int2.Directions, d => ExploreTests.Free(floor, hero + d)));
                        run.Game.GetFloorAdapter.UpdateVisibility();
                    }
                    // ExploreTests.Toward turns the two positions into the swipe direction toward
                    // Maki.
                    run.Run("swipe " + ExploreTests.Toward(hero, maki._position), "wait 0.5");
                }
                run.Run("click OnOkButtonPressed", "wait 1");
                Assert.True(run.State == run.Game._gameStates.QuestionsAdded, run.Screen());
                // Focus lost (progress and game saved), then the program ends as the host's does.
                run.Run("focus off");
                run.Run("quit");
                // The data folder is kept for the second run, which must find the saved progress
                // and settings.
                run.Quit();
                folder = run._dataFolder;
            }
            using (GameRun run = new GameRun(folder))
            {
                // The tutorial setting was kept: straight to New Game.
                run.Run("wait 3", "click OnMenuNewGame", "wait 1", "click *", "wait 1", "click [TPC:Geography", "wait 1");
                // One learned card of eight shows as a fill of 1/8, the same ratio as "Results:
                // 1/8" below.
                Assert.Equal(1f / 8f, Row("[DGP:capitals")._progressCircle.fillAmount);
                // Its start view shows the stored progress of this package, not of the one in memory (the tutorial's).
                run.Run("click [DGP:capitals", "wait 2");
                Assert.Contains("Results: 1/8", run.Screen());
                // Four Escapes back out to the menu, and Resume then reopens the saved game at its
                // progress view.
                run.Run("key Escape", "wait 1", "key Escape", "wait 1", "key Escape", "wait 1", "key Escape", "wait 1", "click OnResumePressed", "wait 2");
                Assert.True(run.State == run.Game._gameStates.PackageProgressResume, run.Screen());
                run.Run("click OnReviewButtonPressed", "wait 1");
                Assert.Contains("Cards: France = Paris", run.Screen());
                // The state is checked after Finish to show that the review ends by returning to
                // play.
                run.Run("click OnFinishButtonPressed", "wait 3");
                Assert.Same(run.Game._gameStates.Explore, run.State);
            }
        }
    }
}
