using System;
using System.Collections.Generic;
using System.IO;
using Core;
using GameState;
using Gui;
using Gui.Menu;
using Gui.Menu.Package;
using UnityEngine;
using View;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>
    /// The game's scene, built in code as Unity would load it: the Game object with the fields it
    /// reads, the panels of every game state with their widgets, the asset pools with a blank
    /// prefab for each id the code asks for, and buttons wired to the handlers the scene would
    /// call. Everything is built under an inactive root and switched on at the end, so Awake runs
    /// on objects whose fields are already set.
    /// </summary>
    public class Scene
    {
        public Game _game;
        public GameObject _root;
        public GameObject _uiRoot;
        public readonly Dictionary<string, UIPanel> _panels = new Dictionary<string, UIPanel>();

        public static string PackageServer = Environment.GetEnvironmentVariable("PACKAGE_SERVER");
        public static string FlashcardServer = Environment.GetEnvironmentVariable("FLASHCARD_SERVER");

        /// <summary>Builds the scene afresh; dataFolder, where given, takes the place of the GAME_DATA setting.</summary>
        public static Scene Build(string dataFolder = null)
        {
            EngineLoop.Reset();
            Shared.Clear();
            if (dataFolder != null)
            {
                Application.DataFolder = dataFolder;
            }
            Scene scene = new Scene();
            scene.BuildAll();
            return scene;
        }

        private void BuildAll()
        {
            _root = new GameObject("Scene");
            _root.SetActive(false);
            Transform root = _root.transform;

            GameObject cameraObject = Child(root, "Main Camera");
            cameraObject.tag = "MainCamera";
            UnityEngine.Camera camera = cameraObject.AddComponent<UnityEngine.Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 6f;
            cameraObject.transform.position = new Vector3(7f, 20f, 5f);
            cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            View.Camera.GameCamera gameCamera = cameraObject.AddComponent<View.Camera.GameCamera>();
            gameCamera._shakeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Shared[typeof(View.Camera.GameCamera)] = gameCamera;
            Shared[typeof(UnityEngine.Camera)] = camera;

            GameObject gameObject = Child(root, "Game");
            _game = gameObject.AddComponent<Game>();
            Shared[typeof(Game)] = _game;
            _game._readDungeonFloorSettingsFromFile = true;
            _game._tutorialPackage = "[DGP:#noizoo#";
            _game._gameCamera = gameCamera;
            _game._settings._difficultySettings = new Game.DifficultySettings[]
            {
                new Game.DifficultySettings { _name = "easy", _percentNormalDamage = 0.25f, _hasTimeLimit = false, _timeScale = 1.5f, _timePercentPenalty = 0.1f },
                new Game.DifficultySettings { _name = "normal", _percentNormalDamage = 0.5f, _hasTimeLimit = true, _timeScale = 1f, _timePercentPenalty = 0.2f },
                new Game.DifficultySettings { _name = "hard", _percentNormalDamage = 0.75f, _hasTimeLimit = true, _timeScale = 0.75f, _timePercentPenalty = 0.3f },
            };
            View.Camera.CameraSettingData cameraData = Child(root, "CameraSetting").AddComponent<View.Camera.CameraSettingData>();
            cameraData._eulerRotation = new Vector3(90f, 0f, 0f);
            cameraData._size = 6f;
            _game._settings._cameraSettings = new View.Camera.CameraSettings { _current = cameraData };
            _game._musicController = Child(root, "Music").AddComponent<PlaylistController>();

            _uiRoot = Child(root, "UI Root");
            GuiManager guiManager = _uiRoot.AddComponent<GuiManager>();
            Shared[typeof(GuiManager)] = guiManager;
            _game._guiManager = guiManager;

            BuildPools(root);
            BuildGameParts(root);
            BuildStates();

            Fill(guiManager);
            Fill(_game);
            _root.SetActive(true);
        }

        /// <summary>A panel of a game state: a UIPanel with the panel script T, inactive until the state shows it.</summary>
        private T Panel<T>(string name, Transform parent = null) where T : Component
        {
            T panel = (T)Child(parent ?? _uiRoot.transform, name, typeof(T));
            Nest(panel, "_notFound", "_notFoundLabel");
            Nest(panel, "_loading", "_loadingLabel");
            UIPanel uiPanel = panel.GetComponent<UIPanel>() ?? panel.gameObject.AddComponent<UIPanel>();
            panel.gameObject.SetActive(false);
            _panels[name] = uiPanel;
            Shared[typeof(T)] = panel;
            return panel;
        }

        private static void State(AbstractGameState state, string name, params Component[] panels)
        {
            state._debugStateName = name;
            state._uiPanels = Array.ConvertAll(panels, p => p.GetComponent<UIPanel>());
        }

        private void BuildPools(Transform root)
        {
            GameObject prefabs = Child(root, "Prefabs");
            prefabs.SetActive(false);

            _game._characterAssetPool = Child(root, "CharacterAssets").AddComponent<GraphicAssetPool>();
            List<GraphicAssetPool.GraphicAssetIDLink> characters = new List<GraphicAssetPool.GraphicAssetIDLink>();
            foreach (string id in AssetIds("players", "bestiary"))
            {
                characters.Add(new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = CharacterPrefab(prefabs.transform, id) });
            }
            _game._characterAssetPool._graphicAssetIDLink = characters.ToArray();

            _game._itemAssetPool = Child(root, "ItemAssets").AddComponent<GraphicAssetPool>();
            List<GraphicAssetPool.GraphicAssetIDLink> items = new List<GraphicAssetPool.GraphicAssetIDLink>();
            foreach (string id in AssetIds("items"))
            {
                GameObject item = Child(prefabs.transform, id);
                item.AddComponent<View.Items.DungeonItemView>();
                item.AddComponent<Animation>();
                items.Add(new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = item });
            }
            _game._itemAssetPool._graphicAssetIDLink = items.ToArray();

            GraphicAssetPool dungeon = Child(root, "DungeonAssets").AddComponent<GraphicAssetPool>();
            List<GraphicAssetPool.GraphicAssetIDLink> parts = new List<GraphicAssetPool.GraphicAssetIDLink>();
            foreach (string id in DungeonPartIds())
            {
                GameObject part = Child(prefabs.transform, id);
                part.AddComponent<MeshFilter>();
                part.AddComponent<MeshRenderer>();
                if (id.StartsWith("door"))
                {
                    part.AddComponent<View.Dungeon.DungeonDoorView>()._animation = part.AddComponent<Animation>();
                }
                parts.Add(new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = part });
            }
            dungeon._graphicAssetIDLink = parts.ToArray();
            _game._dungeonAssetPools = new Game.GraphicAssetPoolByName[] { new Game.GraphicAssetPoolByName { _name = "dungeon", _assetPool = dungeon } };
            _game._currentDungeonAssetPool = dungeon;

            _game._specialPanelAssets = Child(root, "SpecialPanels").AddComponent<GraphicAssetPool>();
            _game._specialPanelAssets._graphicAssetIDLink = new GraphicAssetPool.GraphicAssetIDLink[0];

            _game._visualEffectPool = Child(root, "VisualEffects").AddComponent<View.VisualEffects.VisualEffectPool>();
            _game._visualEffectPool._graphicAssetIDLink = MultiLinks(prefabs.transform, VisualEffectIds());

            _game._TweetingStarsPool = Child(root, "TweetingStarsPool").AddComponent<GraphicAssetMultiPool>();
            _game._TweetingStarsPool._graphicAssetIDLink = MultiLinks(_game._TweetingStarsPool.transform, new[] { "TweetingStars" });
        }

        private static GraphicAssetMultiPool.GraphicAssetIDLink[] MultiLinks(Transform parent, IEnumerable<string> ids)
        {
            List<GraphicAssetMultiPool.GraphicAssetIDLink> links = new List<GraphicAssetMultiPool.GraphicAssetIDLink>();
            foreach (string id in ids)
            {
                GameObject view = Child(parent, id);
                view.SetActive(false);
                links.Add(new GraphicAssetMultiPool.GraphicAssetIDLink { _assetID = id, _assetView = view, _maxInstances = 4 });
            }
            return links.ToArray();
        }

        private static GameObject CharacterPrefab(Transform parent, string id)
        {
            GameObject character = Child(parent, id);
            Animator animator = character.AddComponent<Animator>();
            View.Characters.DungeonCharacterView view = character.AddComponent<View.Characters.DungeonCharacterView>();
            view._animator = animator;
            Child(character.transform, "ScrollOverlay");
            return character;
        }

        /// <summary>The "assetid" values of the given JSON resources: the scene has a blank prefab for each.</summary>
        private static IEnumerable<string> AssetIds(params string[] resources)
        {
            SortedSet<string> ids = new SortedSet<string>();
            foreach (string resource in resources)
            {
                TextAsset text = Resources.Load(resource) as TextAsset;
                if (text == null)
                {
                    continue;
                }
                foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(text.text, "\"(?:assetid|iconid)\"\\s*:\\s*\"([^\"]+)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    ids.Add(match.Groups[1].Value);
                }
            }
            return ids;
        }

        private static IEnumerable<string> DungeonPartIds()
        {
            SortedSet<string> ids = new SortedSet<string> { "wall", "floor", "door_element", "cavity", "corner" };
            foreach (string name in Model.Dungeon.AbstractDungeonBuilder.LayoutToPartName.Values)
            {
                ids.Add(name);
            }
            foreach (string name in Model.Dungeon.AbstractDungeonBuilder.LayoutToDoorName.Values)
            {
                ids.Add(name);
            }
            ids.Remove(string.Empty);
            return ids;
        }

        private static IEnumerable<string> VisualEffectIds()
        {
            return new[] { "AttackSelection", "Defeated", "Disappear", "SwordBlueFireTrail", "FreezeOverlay", "SleepOverlay", "LoseHitpoint",
                "DSFire", "DSFreeze", "DSHeal", "DSColumnOfFire", "DSRowOfFire", "DSRingOfFire", "DSFireRain", "DSPushAway", "DSWait" };
        }

        private void BuildGameParts(Transform root)
        {
            _game._contentManager = Child<Tools.ContentManager>(_uiRoot.transform, "ContentManager");
            _game._gameServiceLogin = Child<GameServiceLogin>(root, "GameServiceLogin");
            _game._gameServiceLogin.enabled = false;
            _game._swipeView = Child<SwipeView>(_uiRoot.transform, "SwipeView");
            _game._topConsumeButtonPanel = Child(_uiRoot.transform, "TopConsumeButtonPanel").AddComponent<UIPanel>();
            _game._topConsumeButtonPanel.gameObject.SetActive(false);
            _game._guiPlayerRanking = Child<Gui.PlayerInfo.FinalResult.GuiPlayerRanking>(root, "PlayerRanking");
            _game._guiPlayerRanking.enabled = false;
        }

        private void BuildStates()
        {
            GameStates states = _game._gameStates;

            GuiStartup startup = Panel<GuiStartup>("Startup");
            startup._startupFinishTime = 1.5f;
            startup._startToConnectTime = 0.5f;
            startup._startupFinished = new EventDelegate(_game, "OnStartupFinished");
            startup._connectToGameService = new EventDelegate(_game, "OnConnectToGameServices");
            State(states.Startup, "Startup", startup);

            GuiEmptyPanel menu = Panel<GuiEmptyPanel>("Menu");
            Buttons(menu.transform, _game, "OnMenuNewGame", "OnMenuSettings", "OnMenuCredits", "OnMenuHerosInn", "OnMenuTutorial");
            GuiMenuStart menuStart = menu.gameObject.AddComponent<GuiMenuStart>();
            menuStart._resumeGame = Button(menu.transform, menuStart, "OnResumePressed").gameObject;
            menuStart._resumeGame.AddComponent<GuiPackageButton>();
            State(states.Menu, "Menu", menu);
            UIPanel quit = Child(_uiRoot.transform, "QuitGame").AddComponent<UIPanel>();
            quit.gameObject.SetActive(false);
            Buttons(quit.transform, _game, "ApplicationQuit");
            _panels["QuitGame"] = quit;
            states.Menu._quitGamePanel = quit;

            GuiMenuSettingsHeroIns heroes = Panel<GuiMenuSettingsHeroIns>("MenuHerosInn");
            Array types = Enum.GetValues(typeof(Game.Settings.PlayerType));
            List<GuiMenuSettingsHeroIns.ButtonToHero> heroButtons = new List<GuiMenuSettingsHeroIns.ButtonToHero>();
            foreach (Game.Settings.PlayerType type in types)
            {
                if (type == Game.Settings.PlayerType.ResumeGame)
                {
                    continue;
                }
                UIButton button = Button(heroes.transform, heroes, "OnMenuSettingsHeroInButtonPressed");
                button.name = "Hero" + type;
                heroButtons.Add(new GuiMenuSettingsHeroIns.ButtonToHero { _button = button, _playerType = type, _spotLight = button.gameObject.AddComponent<Light>() });
            }
            heroes._buttons = heroButtons.ToArray();
            heroes._mainLight = Child(_root.transform, "MainLight").AddComponent<Light>();
            Buttons(heroes.transform, heroes, "OnBackPressed", "OnPlayPressed");
            State(states.MenuHerosInn, "MenuHerosInn", heroes);

            GuiMenuSettingsContent settings = Panel<GuiMenuSettingsContent>("Settings");
            Buttons(settings.transform, settings, "OnSoundSelected", "OnMoreSettingsSelected", "OnEnglishSelected", "OnGermanSelected", "OnLanguageSelected", "OnQuizletInstall");
            settings._serverButtons = new GuiMenuSettingsContent.ServerButton[] { new GuiMenuSettingsContent.ServerButton { _serverName = FlashcardServer ?? "https://api.quizlet.com/", _serverButton = settings.transform.Find("OnQuizletInstall").GetComponent<UIButton>() } };
            GuiMenuSettingsDifficulty difficulty = Child<GuiMenuSettingsDifficulty>(settings.transform, "Difficulty");
            difficulty._buttons = new GuiButton[_game._settings._difficultySettings.Length];
            for (int i = 0; i < difficulty._buttons.Length; i++)
            {
                UIButton button = Button(difficulty.transform, difficulty, "OnButtonPressed");
                button.name = "Difficulty" + _game._settings._difficultySettings[i]._name;
                difficulty._buttons[i] = button.gameObject.AddComponent<GuiButton>();
            }
            State(states.Settings, "Settings", settings);

            GuiMenuSettingsGame sound = Panel<GuiMenuSettingsGame>("SettingsSound");
            foreach (string name in new[] { "_sound", "_music", "_media" })
            {
                UIButton button = Button(sound.transform, sound, "OnMenuSoundSettingsButtonPressed");
                button.name = "Volume" + name;
                typeof(GuiMenuSettingsGame).GetField(name).SetValue(sound, button.gameObject.AddComponent<GuiButton>());
            }
            State(states.SettingsSound, "SettingsSound", sound);

            GuiMenuSettingsContent more = Panel<GuiMenuSettingsContent>("SettingsMore");
            Buttons(more.transform, more, "OnLeaderboardSelected", "OnTutorialSelected", "OnGraphicsDetailSelected");
            more._reset = Child<GuiResetProgress>(more.transform, "ResetProgress");
            more._reset._yes = Button(more._reset.transform, more._reset, "OnYesNoButtonPressed");
            more._reset._yes.name = "ResetYes";
            more._reset._yes.onClick.Add(new EventDelegate(_game, "OnResetAllGameProgress"));
            more._reset._no = Button(more._reset.transform, more._reset, "OnYesNoButtonPressed");
            more._reset._no.name = "ResetNo";
            Buttons(more._reset.transform, more._reset, "OnResetButtonPressed");
            more._graphicsLight = Child(_root.transform, "Light and Shadow").AddComponent<Light>();
            State(states.SettingsMore, "SettingsMore", more);

            GuiEmptyPanel credits = Panel<GuiEmptyPanel>("Credits");
            ScrollCreditTextPanel scroll = Child<ScrollCreditTextPanel>(credits.transform, "CreditText");
            scroll._direction = new Vector2(0f, 1f);
            scroll._website = Button(scroll.transform, scroll, "OnButtonPressed");
            scroll._website.name = "Website";
            scroll._facebook = Button(scroll.transform, scroll, "OnButtonPressed");
            scroll._facebook.name = "Facebook";
            scroll._twitter = Button(scroll.transform, scroll, "OnButtonPressed");
            scroll._twitter.name = "Twitter";
            View.Tools.LabelFromTextData creditText = scroll._label.gameObject.AddComponent<View.Tools.LabelFromTextData>();
            creditText._label = scroll._label;
            creditText._localised = true;
            creditText._recall = new EventDelegate(scroll, "OnEnableInvoke");
            State(states.Credits, "Credits", credits);

            BuildPackageStates(states);
            BuildPlayStates(states);
        }

        private void BuildPackageStates(GameStates states)
        {
            GuiPackageViewSelector selector = Panel<GuiPackageViewSelector>("PackageSelection");
            GuiPackageView all = Child<GuiPackageView>(selector.transform, "AllPackages");
            GuiPackageViewRecent recent = Child<GuiPackageViewRecent>(selector.transform, "RecentPackages");
            GuiPackageViewQuizlet quizlet = Child<GuiPackageViewQuizlet>(selector.transform, "QuizletPackages");
            selector._packageManagers = new GuiPackageView[] { all, quizlet, recent };
            selector._assetPool = Child(selector.transform, "PackageWidgets").AddComponent<GraphicAssetPool>();
            GameObject widget = Child(selector._assetPool.transform, "PackageWidget");
            widget.SetActive(false);
            GuiPackageWidget packageWidget = widget.AddComponent<GuiPackageWidget>();
            Fill(packageWidget);
            selector._assetPool._graphicAssetIDLink = new GraphicAssetPool.GraphicAssetIDLink[] { new GraphicAssetPool.GraphicAssetIDLink { _assetID = "PackageWidget", _assetView = widget } };
            Buttons(selector.transform, selector, "OnBackTopicPop");
            Fill(selector);
            State(states.PackageSelection, "PackageSelection", selector);
            states.PackageSelection._packageSelector = 0;
            states.PackageSelection._selectPackageManager = selector;
            State(states.QuizletInstall, "QuizletInstall", selector);
            states.QuizletInstall._packageSelector = 1;
            states.QuizletInstall._selectPackageManager = selector;
            State(states.RecentPackageSelection, "RecentPackageSelection", selector);
            states.RecentPackageSelection._packageSelector = 2;
            states.RecentPackageSelection._selectPackageManager = selector;

            GuiPackageSelectProgressStartView start = Panel<GuiPackageSelectProgressStartView>("PackageProgressStart");
            Buttons(start.transform, start, "OnChangeDifficultyDec", "OnChangeDifficultyInc", "OnResetProgress", "OnPlayPressed", "OnReviewButtonPressed");
            Fill(start);
            State(states.PackageProgressStart, "PackageProgressStart", start);

            GuiPackageProgressResume resume = Panel<GuiPackageProgressResume>("PackageProgressResume");
            Buttons(resume.transform, resume, "OnPlayButtonPressed", "OnReviewButtonPressed");
            Fill(resume);
            State(states.PackageProgressResume, "PackageProgressResume", resume);

            Gui.Quiz.Review.GuiReviewPanel review = Panel<Gui.Quiz.Review.GuiReviewPanel>("PackageReview");
            Fill(review);
            State(states.PackageReview, "PackageReview", review);

            GuiPackageAttributionView attribution = Panel<GuiPackageAttributionView>("PackageAttribution");
            Fill(attribution);
            Buttons(attribution.transform, _game, "OnBackPressedPopState");
            State(states.PackageAttribution, "PackageAttribution", attribution);

            GuiTutorialStartView tutorialStart = Panel<GuiTutorialStartView>("TutorialStart");
            tutorialStart._skipButton = Button(tutorialStart.transform, tutorialStart, "OnSkipButtonPressed");
            Fill(tutorialStart);
            State(states.TutorialStart, "TutorialStart", tutorialStart);
        }

        private void BuildPlayStates(GameStates states)
        {
            // The in-game display: bars, skills and the hero's stats, shown while exploring, fighting
            // and answering.
            GuiEmptyPanel hud = Panel<GuiEmptyPanel>("Hud");
            Gui.Bar.GuiHGPointBars bars = Panel<Gui.Bar.GuiHGPointBars>("HitGeniusPoints", hud.transform);
            bars.gameObject.SetActive(true);
            Fill(bars);
            _game._guiManager._hitGeniusPointsPanel = bars.GetComponent<UIPanel>();

            Gui.Combat.GuiDungeonSkills dungeonSkills = Panel<Gui.Combat.GuiDungeonSkills>("DungeonSkills", hud.transform);
            SkillButtons(dungeonSkills, "OnDungeonSkillButtonPressed");
            Gui.Combat.GuiQuizSkills quizSkills = Panel<Gui.Combat.GuiQuizSkills>("QuizSkills", hud.transform);
            SkillButtons(quizSkills, "OnQuestionSkillButtonPressed");
            _game._guiManager._skillPanels = new UIPanel[] { dungeonSkills.GetComponent<UIPanel>(), quizSkills.GetComponent<UIPanel>() };
            _game._skillPanelControl = Child<SkillPanelController>(_uiRoot.transform, "SkillPanelController");
            _game._skillPanelControl._dungeonSkills = dungeonSkills;
            _game._skillPanelControl._questionSkills = quizSkills;
            _game._skillPanelControl._shiny = AnimationGroup(_game._skillPanelControl.transform, "Shiny");
            _game._skillPanelControl._steal = AnimationGroup(_game._skillPanelControl.transform, "Steal");

            GuiEmptyPanel explore = Panel<GuiEmptyPanel>("Explore");
            Buttons(explore.transform, _game, "OnExploreOpenPack");
            _game._guiPlayerStats = Child<Gui.PlayerInfo.GuiPlayerStats>(hud.transform, "PlayerStats");
            State(states.Explore, "Explore", explore, hud);

            GuiEmptyPanel combat = Panel<GuiEmptyPanel>("Combat");
            states.Combat._gameCamera = _game._gameCamera;
            State(states.Combat, "Combat", combat, hud);

            Gui.Quiz.OneOfFour.GuiOneOfFourQuiz oneOfFour = Panel<Gui.Quiz.OneOfFour.GuiOneOfFourQuiz>("OneOfFourQuiz");
            oneOfFour._id = "OneOfFourQuiz";
            oneOfFour._answerButtons = new Gui.Quiz.GuiQuizButton[4];
            oneOfFour._answerButtonPositions = new Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                UIButton button = Button(oneOfFour.transform, oneOfFour, "OnAnswerButtonPressed");
                button.name = "Answer" + i;
                oneOfFour._answerButtons[i] = button.gameObject.AddComponent<Gui.Quiz.GuiQuizButton>();
                Fill(oneOfFour._answerButtons[i]);
                oneOfFour._answerButtonPositions[i] = new Vector3(0f, -i, 0f);
            }
            QuizPage(oneOfFour);
            Gui.Quiz.Matching.GuiMatchingQuiz matching = Panel<Gui.Quiz.Matching.GuiMatchingQuiz>("MatchingQuiz");
            matching._id = "MatchingQuiz";
            matching._buttonPairs = new Gui.Quiz.Matching.GuiMatchingQuiz.GuiMatchingButtonPair[3];
            for (int i = 0; i < 3; i++)
            {
                matching._buttonPairs[i] = new Gui.Quiz.Matching.GuiMatchingQuiz.GuiMatchingButtonPair { _question = MatchingButton(matching, "Left" + i), _answer = MatchingButton(matching, "Right" + i) };
            }
            QuizPage(matching);
            states.Quiz._quizGuiPages = new Gui.Quiz.GuiAbstractQuiz[] { oneOfFour, matching };
            State(states.Quiz, "Quiz", hud);

            GuiQuestionsAdded questionsAdded = Panel<GuiQuestionsAdded>("QuestionsAdded");
            Fill(questionsAdded);
            states.QuestionsAdded._questionAnswerButtons = new GuiQuestionAnswerEntry[] { Child<GuiQuestionAnswerEntry>(questionsAdded.transform, "NewCard") };
            Buttons(questionsAdded.transform, _game, "OnBackPressedPopState");
            State(states.QuestionsAdded, "QuestionsAdded", questionsAdded);

            GuiFirstEncounter firstEncounter = Panel<GuiFirstEncounter>("FirstEncounter");
            Fill(firstEncounter);
            Buttons(firstEncounter.transform, firstEncounter, "OnOkButtonPressed");
            states.FirstEncounter._firstEncounter = firstEncounter;
            State(states.FirstEncounter, "FirstEncounter", firstEncounter);

            GuiUpgradeRaw upgrade = Panel<GuiUpgradeRaw>("Upgrade");
            upgrade._upgradeButtons = new UIButton[3];
            for (int i = 0; i < 3; i++)
            {
                upgrade._upgradeButtons[i] = Button(upgrade.transform, upgrade, "OnUpgradeButtonPressed");
                upgrade._upgradeButtons[i].name = "Upgrade" + i;
            }
            Fill(upgrade);
            upgrade._animShiny.AddComponent<View.VisualEffects.ViewFollowGameObject>();
            upgrade._animSprite.gameObject.AddComponent<TweenAlpha>();
            Buttons(upgrade.transform, upgrade, "UpgradeAnimationStop");
            upgrade._exploreGameState = states.Explore;
            states.Upgrade._guiUpgradeRaw = upgrade;
            State(states.Upgrade, "Upgrade", upgrade);

            GuiPauseSettings backpack = Panel<GuiPauseSettings>("Backpack");
            Buttons(backpack.transform, backpack, "OnResumeGame");
            Buttons(backpack.transform, _game, "OnFinishCurrentGame");
            Fill(backpack);
            State(states.Backpack, "Backpack", backpack);

            State(states.PreFinalResult, "PreFinalResult", Panel<GuiEmptyPanel>("PreFinalResult"));
            GuiBossDefeated bossDefeated = Panel<GuiBossDefeated>("BossDefeated");
            Fill(bossDefeated);
            State(states.BossDefeated, "BossDefeated", bossDefeated);
            GuiBossFight bossFight = Panel<GuiBossFight>("BossFight");
            Fill(bossFight);
            State(states.BossFight, "BossFight", bossFight);

            GuiEmptyPanel finalResult = Panel<GuiEmptyPanel>("FinalResult");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerScore>(finalResult.transform, "Score");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerFloor>(finalResult.transform, "Floor");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerAnimalsFreed>(finalResult.transform, "AnimalsFreed");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressBar>(finalResult.transform, "ProgressBar");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressCircle>(finalResult.transform, "ProgressCircle");
            Child<Gui.PlayerInfo.FinalResult.GuiPlayerSubmitScore>(finalResult.transform, "SubmitScore");
            GuiRankingButton ranking = Child<GuiRankingButton>(finalResult.transform, "Ranking");
            ranking._button.onClick.Add(new EventDelegate(_game, "OnRankings"));
            ranking._button.name = "OnRankings";
            Buttons(finalResult.transform, _game, "OnRetryGame", "OnFinalResultMore", "OnFinishCurrentGame");
            State(states.FinalResult, "FinalResult", finalResult);
            GuiEmptyPanel finalResultAdvanced = Panel<GuiEmptyPanel>("FinalResultAdvanced");
            Buttons(finalResultAdvanced.transform, _game, "OnFinishCurrentGame", "OnBackPressedPopState");
            State(states.FinalResultAdvanced, "FinalResultAdvanced", finalResultAdvanced);

            GuiEmptyPanel tutorial = Panel<GuiEmptyPanel>("Tutorial");
            GameObject tutorialMode = Child(tutorial.transform, "TutorialMode");
            states.Tutorial._animator = tutorialMode.AddComponent<Animator>();
            states.Tutorial._tutorialMode = tutorialMode.AddComponent<TutorialMode>();
            Fill(states.Tutorial._tutorialMode);
            states.Tutorial._tutorialModeClickMotion = Child<TutorialModeClickMotion>(tutorial.transform, "TutorialModeClickMotion");
            State(states.Tutorial, "Tutorial", tutorial, hud);
        }

        private static void SkillButtons(Gui.Combat.GuiDungeonSkills panel, string handler)
        {
            panel._onSkillFinish = new EventDelegate(Core.Game.Instance ?? (MonoBehaviour)Shared[typeof(Game)], handler);
            panel._skills = new Gui.Combat.GuiSkillButton[4];
            for (int i = 0; i < panel._skills.Length; i++)
            {
                UIButton button = Button(panel.transform, panel, "OnSkillButtonPressed");
                button.name = panel.name + "Skill" + i;
                Gui.Combat.GuiSkillButton skill = button.gameObject.AddComponent<Gui.Combat.GuiSkillButton>();
                skill._button = button;
                Fill(skill);
                panel._skills[i] = skill;
            }
            Fill(panel);
        }

        /// <summary>An aura under its sprite and an icon under its own parent, as SkillPanelController shows and hides them.</summary>
        private static SkillPanelController.AnimationGroup AnimationGroup(Transform parent, string name)
        {
            SkillPanelController.AnimationGroup group = new SkillPanelController.AnimationGroup();
            group.aura = Child(Child<UISprite>(parent, name).transform, "Aura");
            group.aura.AddComponent<View.VisualEffects.ViewFollowGameObject>();
            group.icon = Child<UISprite>(Child(parent, name + "Icon").transform, "Icon");
            group.icon.gameObject.AddComponent<TweenAlpha>();
            return group;
        }

        private static Gui.Quiz.Matching.GuiMatchingButton MatchingButton(Gui.Quiz.Matching.GuiMatchingQuiz quiz, string name)
        {
            UIButton button = Button(quiz.transform, quiz, "OnAnswerButtonPressed");
            button.name = name;
            Gui.Quiz.Matching.GuiMatchingButton matching = button.gameObject.AddComponent<Gui.Quiz.Matching.GuiMatchingButton>();
            Fill(matching);
            return matching;
        }

        private static void QuizPage(Gui.Quiz.GuiAbstractQuiz quiz)
        {
            quiz.gameObject.AddComponent<TweenScale>();
            quiz._playerTimeBar = Child<Gui.Bar.GuiSimpleTimebar>(quiz.transform, "TimeBar");
            quiz._playerTimeBar._rangedTimebars = new Gui.Bar.GuiSimpleTimebar.GuiRangedTimebar[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject bar = Child(quiz._playerTimeBar.transform, "Range" + i);
                bar.AddComponent<UISprite>();
                bar.AddComponent<UIProgressBar>();
                quiz._playerTimeBar._rangedTimebars[i] = new Gui.Bar.GuiSimpleTimebar.GuiRangedTimebar { _timeBar = bar, _percentRange = (i + 1) * 50 };
            }
            Fill(quiz);
        }
    }
}
