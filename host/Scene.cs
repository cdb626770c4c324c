/*
 * Builds the game's scene entirely in code. Build clears the engine loop and the Shared registry,
 * can redirect the data folder, and then BuildAll creates everything under an inactive root: the
 * camera, the Game object with its settings, the UI root, the pools, the game parts and the panels
 * of every state. The other partial files of Scene add the remaining states. FillAll runs after
 * all explicit values are set and gives every field still empty a child object or a shared
 * instance. The root is switched on last, so Awake runs on fully wired objects.
 */
using System;
using System.Collections.Generic;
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
    public partial class Scene
    {
        /// <summary>
        /// Set by BuildAll; all state panels and buttons call handlers on this Game.
        /// </summary>
        public Game _game;
        /// <summary>
        /// Stays inactive until the very end of BuildAll.
        /// </summary>
        public GameObject _root;
        /// <summary>
        /// Default parent of every panel and holder of the GuiManager.
        /// </summary>
        public GameObject _uiRoot;

        /// <summary>
        /// This is read once, when the class is first used. When the variable is unset it is null,
        /// and the settings panel's server button then gets an empty server name.
        /// </summary>
        public static string FlashcardServer = Environment.GetEnvironmentVariable("FLASHCARD_SERVER");

        /// <summary>Builds the scene afresh; dataFolder, where given, takes the place of the GAME_DATA setting.</summary>
        public static void Build(string dataFolder = null)
        {
            // Shared must be emptied before anything is built; otherwise Fill would point fields
            // of the new scene at components left over from a previous build.
            EngineLoop.Reset();
            Shared.Clear();
            if (dataFolder != null)
            {
                // Without a folder argument, Application.DataFolder keeps its current value.
                Application.DataFolder = dataFolder;
            }
            new Scene().BuildAll();
        }

        private void BuildAll()
        {
            _root = new GameObject("Scene");
            // While the root is inactive, its children do not Awake. That is why fields can be set
            // on them first.
            _root.SetActive(false);
            Transform root = _root.transform;

            GameObject cameraObject = Child(root, "Main Camera");
            cameraObject.tag = "MainCamera";
            UnityEngine.Camera camera = cameraObject.AddComponent<UnityEngine.Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 6f;
            // Rotated 90 degrees about x, the camera looks straight down on the floor from 20
            // units up.
            cameraObject.transform.position = new Vector3(7f, 20f, 5f);
            cameraObject.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            View.Camera.GameCamera gameCamera = cameraObject.AddComponent<View.Camera.GameCamera>();
            // The linear 0 to 1 curve is also what Fill would give an empty AnimationCurve field.
            gameCamera._shakeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            View.Camera.PinchZoomOrthographic pinchZoom = cameraObject.AddComponent<View.Camera.PinchZoomOrthographic>();
            pinchZoom._ZoomSpeed = 0.01f;
            pinchZoom._MinValue = 3f;
            pinchZoom._MaxValue = 10f;
            // Registered types are never recreated by Fill; any field of type GameCamera or Camera
            // is pointed at these instances instead.
            Shared[typeof(View.Camera.GameCamera)] = gameCamera;
            Shared[typeof(UnityEngine.Camera)] = camera;

            GameObject gameObject = Child(root, "Game");
            _game = gameObject.AddComponent<Game>();
            Shared[typeof(Game)] = _game;
            _game._readDungeonFloorSettingsFromFile = true;
            _game._tutorialPackage = "[DGP:#noizoo#";
            _game._gameCamera = gameCamera;
            // Three entries. The difficulty panel in BuildStates makes one button per entry, so
            // adding an entry adds a button. Easy, for example, deals a quarter of the normal
            // damage, has no time limit and runs at a time scale of 1.5.
            _game._settings._difficultySettings = new Game.DifficultySettings[]
            {
                new Game.DifficultySettings { _name = "ui.difficulty.easy", _percentNormalDamage = 0.25f, _hasTimeLimit = false, _timeScale = 1.5f, _timePercentPenalty = 0.1f },
                new Game.DifficultySettings { _name = "ui.difficulty.normal", _percentNormalDamage = 0.5f, _hasTimeLimit = true, _timeScale = 1f, _timePercentPenalty = 0.2f },
                new Game.DifficultySettings { _name = "ui.difficulty.hard", _percentNormalDamage = 0.75f, _hasTimeLimit = true, _timeScale = 0.75f, _timePercentPenalty = 0.3f },
            };
            // Uses the same rotation and size as the main camera above, so applying these settings
            // leaves the view unchanged.
            View.Camera.CameraSettingData cameraData = Child(root, "CameraSetting").AddComponent<View.Camera.CameraSettingData>();
            cameraData._eulerRotation = new Vector3(90f, 0f, 0f);
            cameraData._size = 6f;
            _game._settings._cameraSettings = new View.Camera.CameraSettings { _current = cameraData };
            _game._musicController = Child(root, "Music").AddComponent<PlaylistController>();

            _uiRoot = Child(root, "UI Root");
            GuiManager guiManager = _uiRoot.AddComponent<GuiManager>();
            Shared[typeof(GuiManager)] = guiManager;
            _game._guiManager = guiManager;

            // The order matters. BuildGameParts creates the game service login and content manager
            // that BuildStates and the package states wire buttons to and attach the server
            // message to.
            BuildPools(root);
            BuildGameParts(root);
            BuildStates();

            // Fill skips every field that already holds a value, so running it after the explicit
            // setup keeps everything set above.
            FillAll(_root);
            _root.SetActive(true);
        }

        /// <summary>A panel of a game state: a UIPanel with the panel script T, inactive until the state shows it.</summary>
        private T Panel<T>(string name, Transform parent = null) where T : Component
        {
            // Child already adds a UIPanel and sets _uiPanel when T is an AbstractGuiPanel. The
            // check below only adds one for other panel scripts.
            T panel = (T)Child(parent ?? _uiRoot.transform, name, typeof(T));
            // Nest does nothing unless T declares all the named fields, so these three calls only
            // affect panel types that have them.
            Nest(panel, "_notFound", "_notFoundLabel");
            Nest(panel, "_loading", "_loadingLabel");
            Nest(panel, "_serverInfo", "_serverInfoLabel", "_serverInfoBackground");
            if (panel.GetComponent<UIPanel>() == null)
            {
                panel.gameObject.AddComponent<UIPanel>();
            }
            panel.gameObject.SetActive(false);
            // Registering by type means a later panel of the same T replaces the earlier one. The
            // SettingsMore panel therefore becomes the shared GuiMenuSettingsContent in place of
            // Settings.
            Shared[typeof(T)] = panel;
            return panel;
        }

        /// <summary>The sound, music and media volume buttons of a settings panel.</summary>
        private static void VolumeButtons(GuiMenuSettingsGame panel)
        {
            // Each volume button calls the same handler; the object name and label key, e.g.
            // "VolumeSound", are what tell the buttons apart.
            GuiButton Volume(string name) => Named(Button(panel.transform, panel, "OnMenuSoundSettingsButtonPressed"), name, name).gameObject.AddComponent<GuiButton>();
            panel._sound = Volume("VolumeSound");
            panel._music = Volume("VolumeMusic");
            panel._media = Volume("VolumeMedia");
        }

        private static void State(AbstractGameState state, string name, params Component[] panels)
        {
            state._debugStateName = name;
            // Each given component is reduced to the UIPanel on its object; for a UIPanel passed
            // directly, that is the panel itself.
            state._uiPanels = Array.ConvertAll(panels, p => p.GetComponent<UIPanel>());
        }

        private void BuildGameParts(Transform root)
        {
            _game._contentManager = Child<Tools.ContentManager>(_uiRoot.transform, "ContentManager");
            _game._gameServiceLogin = Child<GameServiceLogin>(root, "GameServiceLogin");
            // A disabled behaviour does not get Start or Update once the root is activated.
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
            // Both delegates call Game methods by name when the startup timers (1.5 s and 0.5 s)
            // run out.
            startup._startupFinished = new EventDelegate(_game, "OnStartupFinished");
            startup._connectToGameService = new EventDelegate(_game, "OnConnectToGameServices");
            State(states.Startup, "Startup", startup);

            GuiEmptyPanel menu = Panel<GuiEmptyPanel>("Menu");
            Buttons(menu.transform, _game, "OnMenuNewGame", "OnMenuSettings", "OnMenuCredits", "OnMenuHerosInn", "OnMenuTutorial");
            // The leaderboard button calls the game service login, not the Game.
            Buttons(menu.transform, _game._gameServiceLogin, "OnShowAllLeaderboards");
            GuiMenuStart menuStart = menu.gameObject.AddComponent<GuiMenuStart>();
            menuStart._resumeGame = Button(menu.transform, menuStart, "OnResumePressed").gameObject;
            menuStart._resumeGame.AddComponent<GuiPackageButton>();
            // The menu fades in each time it shows; when the fade ends it offers Resume if slot 0 holds a save.
            TweenAlpha menuFade = menu.gameObject.AddComponent<TweenAlpha>();
            menuFade.from = 0f;
            menuFade.to = 1f;
            menuFade.duration = 0.3f;
            menuFade.onFinished.Add(new EventDelegate(menuStart, "OnCheckResume"));
            menu.gameObject.AddComponent<NGUIExtension.UIExTweenRestart>();
            State(states.Menu, "Menu", menu);
            UIPanel quit = Child(_uiRoot.transform, "QuitGame").AddComponent<UIPanel>();
            quit.gameObject.SetActive(false);
            Buttons(quit.transform, _game, "ApplicationQuit");
            // Clicking No sets the quit panel inactive again, because the activator targets it
            // with state false.
            UIButtonActivate quitNo = Named(Child<UIButton>(quit.transform, "QuitGameNo"), "QuitGameNo", "QuitGameNo").gameObject.AddComponent<UIButtonActivate>();
            quitNo.target = quit.gameObject;
            quitNo.state = false;
            states.Menu._quitGamePanel = quit;

            GuiMenuSettingsHeroIns heroes = Panel<GuiMenuSettingsHeroIns>("MenuHerosInn");
            Array types = Enum.GetValues(typeof(Game.Settings.PlayerType));
            List<GuiMenuSettingsHeroIns.ButtonToHero> heroButtons = new List<GuiMenuSettingsHeroIns.ButtonToHero>();
            // One hero button is made per player type except ResumeGame. Each is named "Hero" plus
            // the type and holds a character prefab of that type and its own spot light.
            foreach (Game.Settings.PlayerType type in types)
            {
                if (type == Game.Settings.PlayerType.ResumeGame)
                {
                    continue;
                }
                UIButton button = Named(Button(heroes.transform, heroes, "OnMenuSettingsHeroInButtonPressed"), "Hero" + type, "Hero" + type);
                View.Characters.DungeonCharacterView view = CharacterPrefab(button.transform, type.ToString()).GetComponent<View.Characters.DungeonCharacterView>();
                heroButtons.Add(new GuiMenuSettingsHeroIns.ButtonToHero { _button = button, _playerType = type, _characterView = view, _spotLight = button.gameObject.AddComponent<Light>() });
            }
            // The resume entry comes last and has no character view or light. Its label uses the
            // OnResumePressed key.
            UIButton resumeHero = Named(Button(heroes.transform, heroes, "OnMenuSettingsHeroInButtonPressed"), "HeroResume", "OnResumePressed");
            resumeHero.gameObject.AddComponent<GuiPackageButton>();
            heroButtons.Add(new GuiMenuSettingsHeroIns.ButtonToHero { _button = resumeHero, _playerType = Game.Settings.PlayerType.ResumeGame });
            heroes._buttons = heroButtons.ToArray();
            heroes._mainLight = Child(_root.transform, "MainLight").AddComponent<Light>();
            Buttons(heroes.transform, heroes, "OnBackPressed", "OnPlayPressed");
            State(states.MenuHerosInn, "MenuHerosInn", heroes);

            GuiMenuSettingsContent settings = Panel<GuiMenuSettingsContent>("Settings");
            Buttons(settings.transform, settings, "OnSoundSelected", "OnMoreSettingsSelected", "OnEnglishSelected", "OnGermanSelected", "OnLanguageSelected", "OnQuizletInstall");
            // The single server button is found by name, because Button names each object after
            // its handler.
            settings._serverButtons = new GuiMenuSettingsContent.ServerButton[] { new GuiMenuSettingsContent.ServerButton { _serverName = FlashcardServer ?? string.Empty, _serverButton = settings.transform.Find("OnQuizletInstall").GetComponent<UIButton>() } };
            GuiMenuSettingsDifficulty difficulty = Child<GuiMenuSettingsDifficulty>(settings.transform, "Difficulty");
            Nest(difficulty, "_serverInfo", "_serverInfoLabel", "_serverInfoBackground");
            // Sized from the difficulty settings, so three settings give buttons Difficulty0 to
            // Difficulty2, all calling OnButtonPressed.
            difficulty._buttons = new GuiButton[_game._settings._difficultySettings.Length];
            for (int i = 0; i < difficulty._buttons.Length; i++)
            {
                UIButton button = Named(Button(difficulty.transform, difficulty, "OnButtonPressed"), "Difficulty" + i);
                difficulty._buttons[i] = button.gameObject.AddComponent<GuiButton>();
            }
            // The Settings state shows both the settings panel and the difficulty panel.
            State(states.Settings, "Settings", settings, difficulty);

            GuiMenuSettingsGame sound = Panel<GuiMenuSettingsGame>("SettingsSound");
            VolumeButtons(sound);
            State(states.SettingsSound, "SettingsSound", sound);

            GuiMenuSettingsContent more = Panel<GuiMenuSettingsContent>("SettingsMore");
            // One reset dialog serves both the difficulty panel and the SettingsMore panel.
            difficulty._reset = more._reset = Child<GuiResetProgress>(more.transform, "ResetProgress");
            Buttons(more.transform, more, "OnLeaderboardSelected", "OnTutorialSelected", "OnGraphicsDetailSelected");
            more._reset._yes = Named(Button(more._reset.transform, more._reset, "OnYesNoButtonPressed"), "ResetYes", "ResetYes");
            // Yes first runs the dialog's own handler and then the Game's progress reset, in the
            // order they were added.
            more._reset._yes.onClick.Add(new EventDelegate(_game, "OnResetAllGameProgress"));
            more._reset._no = Named(Button(more._reset.transform, more._reset, "OnYesNoButtonPressed"), "ResetNo", "ResetNo");
            Buttons(more._reset.transform, more._reset, "OnResetButtonPressed");
            more._reset._reset = Child<UISprite>(more._reset.transform, "ResetDone");
            Child<UILabel>(more._reset._reset.transform, "Label").GetComponent<UILocalize>().key = "ResetDone";
            more._graphicsLight = Child(_root.transform, "Light and Shadow").AddComponent<Light>();
            State(states.SettingsMore, "SettingsMore", more);

            GuiEmptyPanel credits = Panel<GuiEmptyPanel>("Credits");
            ScrollCreditTextPanel scroll = Child<ScrollCreditTextPanel>(credits.transform, "CreditText");
            scroll._direction = new Vector2(0f, 25f);
            scroll._website = Named(Button(scroll.transform, scroll, "OnButtonPressed"), "Website", "Website");
            scroll._facebook = Named(Button(scroll.transform, scroll, "OnButtonPressed"), "Facebook", "Facebook");
            scroll._twitter = Named(Button(scroll.transform, scroll, "OnButtonPressed"), "Twitter", "Twitter");
            scroll._websiteAddress = "https://example.org/quiz-dungeon";
            scroll._facebookAddress = "https://example.org/quiz-dungeon/facebook";
            scroll._twitterAddress = "https://example.org/quiz-dungeon/twitter";
            // The panel scrolls itself, as the tutorial's credits do.
            scroll._scrollView = scroll.gameObject.AddComponent<UIScrollView>();
            scroll._container = scroll.gameObject;
            // This is filled here rather than left to FillAll, because the next line needs
            // scroll._label to exist already.
            Fill(scroll);
            View.Tools.LabelFromTextData creditText = scroll._label.gameObject.AddComponent<View.Tools.LabelFromTextData>();
            creditText._label = scroll._label;
            creditText._localised = true;
            // The text component calls back into the scroll panel through this delegate.
            creditText._recall = new EventDelegate(scroll, "OnEnableInvoke");
            State(states.Credits, "Credits", credits);

            // The package and play states come last; they rely on the menu panels and the content
            // manager built before them.
            BuildPackageStates(states);
            BuildPlayStates(states);
        }

    }
}
