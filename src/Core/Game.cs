/*
 * Game is the central MonoBehaviour that boots the app and runs each game session by switching
 * states on the game state stack. Awake stores the static instance, reads preferences and
 * language, picks a texture resize level, and loads the character, item and room templates. Start
 * then initialises the quiz and package managers and pushes the Startup state. Menu, tutorial and
 * package callbacks start, resume or retry a game through PreInitGame and
 * StartNewGameInitPlayfield and reach Explore through InitSpecialPanelsAndStartGame. While
 * IsGameRunning is true, LateUpdate unlocks the floor exit once its chests are opened or its boss
 * is beaten, and focus changes save or delete save slot 0. GameOverCleanUp finalises scores, sends
 * analytics events and stores or restores package progress.
 */
using System.Collections;
using System.Collections.Generic;
using Adapter;
using Adapter.Characters;
using Adapter.Floors;
using Common;
using QRDebug = Common.QRDebug;
using Events;
using Gui;
using Gui.Combat;
using Gui.Menu.Package;
using Gui.PlayerInfo.FinalResult;
using Model.Dungeon;
using Model.Quiz;
using Model.RPG.Characters;
using Model.RPG.Characters.AttackAbilities;
using Model.RPG.Characters.Skills;
using Tools;
using Tools.InputStyle;
using UnityEngine;
using View;
using View.Camera;
using View.VisualEffects;

namespace Core
{
    /// <summary>
    /// The instance that runs Awake is stored in a static field, and the static accessors
    /// GetGameStateStack, Language and IsWidescreen read through it, so they can only be used after
    /// Awake.
    /// </summary>
    public class Game : MonoBehaviour
    {
        #region main initialisation
        /// <summary>
        /// Filled only by GetAvailableDungeonSettings, and only when
        /// _readDungeonFloorSettingsFromFile is set; until then it is null, which LateUpdate checks
        /// before it reads CurrentFloorSettings.
        /// </summary>
        private DungeonFloorSettings[] _dungeonFloorSettings;
        public GuiManager _guiManager;
        public static float MediaVolume = 1;
        public PlaylistController _musicController;
        public GameCamera _gameCamera;
        public GraphicAssetPool _characterAssetPool;
        public GraphicAssetPool _currentDungeonAssetPool;
        public GraphicAssetPoolByName[] _dungeonAssetPools;
        public GraphicAssetPool _itemAssetPool;
        public VisualEffectPool _visualEffectPool;
        public UIAtlas _itemIconAtlas;
        /// <summary>
        /// Returned by CurrentFloorSettings for the whole tutorial, whatever the floor number is.
        /// </summary>
        private DungeonFloorSettings _tutorialDungeonFloorSettings = new DungeonFloorSettings();


        /// <summary>
        /// Outside the tutorial, floor N maps to entry N-1, clamped to the last entry. With 5
        /// entries, floor 1 gives index 0 and floor 8 gives min(4, 7) = 4, so every floor past the
        /// list reuses the last settings. The floor number must be at least 1.
        /// </summary>
        public DungeonFloorSettings CurrentFloorSettings
        {
            get
            {
                if (IsInTutorialMode)
                {
                    return _tutorialDungeonFloorSettings;
                }
                var idx = Mathf.Min(_dungeonFloorSettings.Length - 1, GetDungeonFloor._currentFloor - 1);
                return _dungeonFloorSettings[idx];
            }
        }

        private bool _isGameRunning;

        /// <summary>
        /// Setting this to true also clears _wasGameScoreSent, so each new run starts with its
        /// score marked as not yet sent.
        /// </summary>
        private bool IsGameRunning
        {
            get { return _isGameRunning; }
            set
            {
                _isGameRunning = value;
                if (value)
                {
                    _wasGameScoreSent = false;
                }
            }
        }

        private bool _isInTutorialMode;

        public bool IsInTutorialMode
        {
            get { return _isInTutorialMode; }
        }

        /// <summary>
        /// Write-only switch. Setting it to true also sets _wasTutorialWatched, which stays true
        /// after tutorial mode is turned off, until OnPackageLoadSuccess clears it.
        /// </summary>
        public bool SetTutorialMode
        {
            set
            {
                _isInTutorialMode = value;
                if (_isInTutorialMode)
                {
                    _wasTutorialWatched = _isInTutorialMode;
                }
            }
        }

        private bool _wasTutorialWatched;


        [HideInInspector]
        public GuiInputType _guiInput;

        public string _tutorialPackage;

        public bool _readDungeonFloorSettingsFromFile;

        /// <summary>
        /// Starts as true, so before any game has run the score counts as already sent; the
        /// IsGameRunning setter resets it when a game starts.
        /// </summary>
        private bool _wasGameScoreSent = true;
        public bool WasGameScoreSent
        {
            get { return _wasGameScoreSent; }
            set { _wasGameScoreSent = value; }
        }


        public FramerateCounter _frameRateCounter;

        public Gui.PlayerInfo.GuiPlayerStats _guiPlayerStats;
        public GuiPlayerRanking _guiPlayerRanking;

        private AudioSource _quizAudioSource;
        private Model.Game.InitAndPreferenceFile _initPreferenceFile;

        public GameState.GameStateStack _gameStateStack = new GameState.GameStateStack();  // do not change to static, starting and stopping is manged by editor

        public GameState.GameStates _gameStates = new GameState.GameStates();

        public GraphicAssetMultiPool _TweetingStarsPool;

        public GraphicAssetPool _specialPanelAssets;
        public SkillPanelController _skillPanelControl;

        public ContentManager _contentManager;

        public GameServiceLogin _gameServiceLogin;
        public SwipeView _swipeView;

        public UIPanel _topConsumeButtonPanel;

        /// <summary>
        /// Counters for the whole app session, added to over all games played; SendGameResults and
        /// DoGameStatisticsOnEndGame turn them into analytics events.
        /// </summary>
        private class GameStatistics
        {
            public class PackageFloor
            {
                public string packageName;
                public int maxFloor;

                public override string ToString()
                {
                    return "name: " + packageName + "  floor: " + maxFloor;
                }
            }

            public int playedGames = 0;
            public int maxFloor = 0;
            /// <summary>
            /// Set again in Start; SendGameResults measures total app time from this value.
            /// </summary>
            public System.DateTime startTime = System.DateTime.Now;
            public System.TimeSpan totalTime = new System.TimeSpan(0);
            public System.DateTime startGamingTime = System.DateTime.Now;
            public System.TimeSpan totalGamingTime = new System.TimeSpan(0);
            /// <summary>
            /// One entry is added for each finished non-tutorial game, holding the package name and
            /// the floor that was reached.
            /// </summary>
            public List<PackageFloor> packageFloor = new List<PackageFloor>();
        }

        private GameStatistics _gameStatistics = new GameStatistics();

        public Settings _settings = new Settings();

        public string _packageWithLeaderboard = string.Empty;

        private DungeonFloorAdapter _dungeonFloorAdapter;

        [System.Serializable]
        public class Settings
        {
            /// <summary>
            /// The values 0 to 7 are cast to int and used as an index into the character template
            /// pool's player list in StartNewGameInitPlayfield, so their order must match that
            /// list. ResumeGame = 100 lies outside that range.
            /// </summary>
            public enum PlayerType
            {
                ThiefFemale = 0,
                ThiefMale,
                WarriorFemale,
                WarriorMale,
                WizardFemale,
                WizardMale,
                OwlFighterFemale,
                OwlFighterMale,
                ResumeGame = 100
            }

            public PlayerType _playerType;
            public float _quizAnswerDelayTime = 1.0f;

            public float _quizAnswerDelayMinTime = 1.0f;
            public float _quizFirstTestDelayScale = 0.0f;
            public float _swipeThreshold = 0.1f;
            public float _delayTimeForInfo = 0.5f;

            public CameraSettings _cameraSettings;

            public DifficultySettings[] _difficultySettings;

            private int __difficutlyIndex;

            /// <summary>
            /// The setter calls Check, which resets any out-of-range value to 0 by assigning
            /// through this setter again. With 3 difficulty entries, setting 5 gives 0, and the
            /// second Check then finds 0 in range.
            /// </summary>
            public int _difficultyIndex
            {
                get
                {
                    return __difficutlyIndex;
                }

                set
                {
                    __difficutlyIndex = value;
                    Check();
                }
            }

            public void Check()
            {
                if ((_difficultyIndex < 0) || (_difficultyIndex >= _difficultySettings.Length))
                {
                    _difficultyIndex = 0;
                }
            }

            /// <summary>
            /// MemberwiseClone makes a shallow copy, so the clone shares the _difficultySettings
            /// array and the _cameraSettings reference with the original.
            /// </summary>
            public Settings Clone()
            {
                return (Settings)MemberwiseClone();
            }
        }

        [System.Serializable]
        public class DifficultySettings
        {
            public string _name;
            public float _percentNormalDamage;
            public bool _hasTimeLimit;
            public float _timeScale;
            public bool _trivia;
            public float _timePercentPenalty;
        }
        
        private delegate void DelayedMethod();

        private delegate void DelayedMethodPush(GameState.AbstractGameState gameState);

        public static class DepthPosition
        {
            public static float FloorIcons = 0.05f;

            public static float VisibilityMap = 0.065f;
        }

        [System.Serializable]
        public class GraphicAssetPoolByName
        {
            public string _name;
            public GraphicAssetPool _assetPool;
        }

        public enum GuiInputType
        {
            Idle,
            Clicked,
            Illegal
        }

        #endregion

        public DungeonFloorAdapter GetFloorAdapter
        {
            get
            {
                return _dungeonFloorAdapter;
            }
        }

        public DungeonFloor GetDungeonFloor {
            get { return _dungeonFloorAdapter._dungeonFloor; }
        }

        /// <summary>
        /// Reads through the static _instance, so this fails if it is called before Awake has run.
        /// </summary>
        public static GameState.GameStateStack GetGameStateStack
        {
            get { return _instance._gameStateStack; }
        }

        private GameData.ScoreData ScoreData
        {
            get { return MasterManager.GameData.ScoreData; }
        }

        public AudioSource GetQuizAudioSource
        {
            get { return _quizAudioSource; }
        }

        /// <summary>
        /// Uses the stored index directly; PreInitGame calls _settings.Check before a game starts
        /// so that the index is valid.
        /// </summary>
        public DifficultySettings CurrentDifficulty
        {
            get { return _settings._difficultySettings[_settings._difficultyIndex]; }
        }

        /// <summary>
        /// Returns the pool of the first entry whose name matches. If nothing matches, it falls
        /// back to the first entry, so the array must hold at least one pool.
        /// </summary>
        public GraphicAssetPool GetDungeonAssetPool(string name)
        {
            GraphicAssetPool assetPool = _dungeonAssetPools[0]._assetPool;
            foreach (GraphicAssetPoolByName current in _dungeonAssetPools)
            {
                if (current._name == name)
                {
                    assetPool = current._assetPool;
                    break;
                }
            }
            return assetPool;
        }

        /// <summary>
        /// Assigned in Awake. If several Game components exist, the last one to run Awake wins.
        /// </summary>
        private static Game _instance;

        public static Game Instance
        {
            get { return _instance; }
        }


        private void Awake()
        {
            // A ratio within 0.1 of 4:3, in either orientation, counts as not widescreen. For
            // example, 1024/768 = 1.333 and 768/1024 = 0.75 give false, while 1920/1080 = 1.78
            // gives true.
            float aspect = (float)Screen.width / Screen.height;
            _widescreen = !(Mathf.Abs(aspect - 3f / 4f) < 0.1f || Mathf.Abs(aspect - 1.33333f) < 0.1f);

            // Must come before the Language assignment below, because the Language setter writes
            // through _instance.
            _instance = this;

            _dungeonFloorAdapter = new DungeonFloorAdapter();
            _initPreferenceFile = new Model.Game.InitAndPreferenceFile();
            _initPreferenceFile.Init();

            QRDebug.ScreenMessageQueue.CatchException();

            // After a version change, the log is restarted with device info and the remote package
            // directories of the stored old version are cleared.
            if (_initPreferenceFile.IsNotCurrentVersion)
            {
                LogHelper.ClearLog();
                LogHelper.LogDeviceInfo();
                string oldVersion = _initPreferenceFile.Version;
                MasterManager.Packages.RemotePackagePool.ClearDirectoriesOnVersionChange(oldVersion);
            }
           
            MasterManager.Packages.RemotePackagePool.CopyTutorialResources();
            
            Language = Application.systemLanguage.ToString();

            // graphicsMemorySize is in megabytes. At 512 MB or more, no resize level is written
            // and any level stored earlier stays in place.
            if (SystemInfo.graphicsMemorySize < 512)     // start texture resize at 512MB
            {
                int gpuMem = SystemInfo.graphicsMemorySize;
                int texResizeLevel = 0;

                if (gpuMem < 16) // on really, really low end drop all images
                {
                    texResizeLevel = -1;
                }
                else
                {
                    // Doubles the memory value until it reaches 256, counting the steps. For
                    // example, 100 becomes 200 and then 400, giving level 2, which the log shows
                    // as 1/4 size; 300 skips the loop and gives level 0.
                    while (gpuMem < 256)
                    {
                        texResizeLevel++;
                        gpuMem <<= 1;
                    }
                }

                GamePrefs.SetInt("TextureResize", texResizeLevel);
                if (texResizeLevel < 0)
                {
                    // gpuMem is still the raw value here, because the doubling loop only runs in
                    // the other branch.
                    QRDebug.ScreenMessageQueue.LogMessage("Load image forced off. GPU memory: " + gpuMem);
                }
                else
                {
                    QRDebug.ScreenMessageQueue.LogMessage("Load image resize level " + texResizeLevel + " => shrink to 1/" + (1 << texResizeLevel) + " of original size.");
                }
            }

            // "-" is the default returned when no language has been stored yet. Language already
            // holds the system language, or English if that language is unsupported.
            string language = GamePrefs.GetString("Language", "-");

            // With no stored value, the system-derived language is kept and saved. With a stored
            // value such as French, that value replaces the system language and is saved again
            // after the setter's support check.
            if (Language != language)
            {
                bool isDefaultLanguage = language == "-";
                Language = isDefaultLanguage ? _language : language;

                GamePrefs.SetString("Language", Language);
            }

            // Defaults to ThiefFemale when no player type has been stored.
            _settings._playerType = (Settings.PlayerType)GamePrefs.GetInt("PlayerType", (int)Settings.PlayerType.ThiefFemale);

            CheckContentOnLanguageChange();

            _contentManager.CheckContentAvailability();
            

            MasterManager.Packages.RefreshPackagesLists();

            // Templates are loaded first and the ability factory is finished afterwards;
            // GetAvailableDungeonSettings repeats the monster load between ResetFactory and
            // FinishFactory before every game.
            MasterPool.CharacterTemplatePool.LoadPlayers();
            MasterPool.CharacterTemplatePool.LoadMonsters();

            MasterPool.ItemTemplatePool.LoadItems();

            DungeonRoomDefinition.LoadRoomDefinitions();

            AbilityFactory.FinishFactory();
            
            // The quiz audio source sits on the main camera's GameObject, so a main camera must
            // exist during Awake. It bypasses all effects and plays once, without looping.
            _quizAudioSource = Camera.main.gameObject.AddComponent<AudioSource>();

            _quizAudioSource.bypassEffects = true;
            _quizAudioSource.bypassListenerEffects = true;
            _quizAudioSource.bypassReverbZones = true;
            _quizAudioSource.loop = false;

            // The adapters read these asset pools statically, so they are set here before any
            // floor or item adapter is created.
            MasterDungeonCharacterAdapter.CharacterAssetPool = _characterAssetPool;

            MasterAdapter.ItemAssetPool = _itemAssetPool;

            View.Characters.HealthStatusView.InitHealthStatusIcons();
        }

        /// <summary>
        /// Runs at the start of each game from PreInitGame. It reloads the monster templates and,
        /// if file reading is enabled, rebuilds the floor settings from the Resources text asset
        /// "levels", which must be JSON with a "Floors" list of objects.
        /// </summary>
        private void GetAvailableDungeonSettings()
        {
            AbilityFactory.ResetFactory();
            MasterPool.CharacterTemplatePool.LoadMonsters();
            AbilityFactory.FinishFactory();

            if (_readDungeonFloorSettingsFromFile)
            {
                string jsonStream = string.Empty ;

                if (string.IsNullOrEmpty(jsonStream))
                {
                    TextAsset initResource = Resources.Load("levels") as TextAsset;
                    if (initResource != null)
                    {
                        jsonStream = initResource.text;
                    }
                }
                
                Dictionary<string, object> jsonDict = (MiniJSON.Json.Deserialize(jsonStream) as Dictionary<string, object>);

                List<object> jsonList = (List<object>)jsonDict["Floors"];


                _dungeonFloorSettings = new DungeonFloorSettings[jsonList.Count];

                int idx = 0;
                string lastAssetName = string.Empty;
                // Each floor with an empty asset name inherits the last non-empty one. For
                // example, names [A, "", "", B, ""] become A, A, A, B, B; a first floor with no
                // name gets string.Empty.
                foreach (Dictionary<string, object> levelDict in jsonList)
                {
                    DungeonFloorSettings newFloorSetting = DungeonFloorSettings.ReadFromDictionary(levelDict);

                    if (string.IsNullOrEmpty(newFloorSetting.DungeonAssetName))
                    {
                        newFloorSetting.DungeonAssetName = lastAssetName;
                    }
                    else
                    {
                        lastAssetName = newFloorSetting.DungeonAssetName;
                    }

                    _dungeonFloorSettings[idx++] = newFloorSetting;
                }
            }
        }

        /// <summary>
        /// Sends one "sysos" event with OS, CPU and memory, and GPU details, then stores 10 under
        /// "langos" so the event is sent only once per install.
        /// </summary>
        private void SendOSLanguage()
        {
            if (GamePrefs.GetInt("langos") != 10)
            {
                string networkName = "sysos";
                Dictionary<string, object> sysosEventData = new Dictionary<string, object>();

                sysosEventData.Add("os", "android" + "|" + SystemInfo.operatingSystem);
                sysosEventData.Add("cpu", SystemInfo.processorType + "|" + SystemInfo.systemMemorySize);
                sysosEventData.Add("gpu", SystemInfo.graphicsDeviceName + "|" + SystemInfo.graphicsMemorySize);

                Analytics.CustomEvent(networkName, sysosEventData);

                GamePrefs.SetInt("langos", 10);
            }
        }

        /// <summary>
        /// The swipe input style is built with touch input and the floor adapter, and one instance
        /// is shared by the Explore and Tutorial states. Startup is pushed only after all panels
        /// are hidden.
        /// </summary>
        private void Start()
        {
            _gameStatistics.startTime = System.DateTime.Now;

            Init();

            LogHelper.LogStartTime();

            AbstractInputStyle inputSwipeStyle = new SwipeInputStyle();

            inputSwipeStyle._input = new Tools.Input.TouchInput();
            inputSwipeStyle._dungeonFloorAdapter = _dungeonFloorAdapter;
            
            _gameStates.Explore.InputStyle = inputSwipeStyle;
            _gameStates.Tutorial.InputStyle = inputSwipeStyle;
            
            _guiManager.HideAllPanels();

            GetGameStateStack.PushState(GameState.GameStateStack.State.Startup);
        }

        /// <summary>
        /// An exception in quiz or server setup is shown on the screen message queue instead of
        /// stopping the app, and the package pool is initialised either way. The version flag tells
        /// the quiz manager whether the app version has changed.
        /// </summary>
        private void Init()
        {
            try
            {
                Adapter.Server.Quizlet.QuizletServerAdapter.Init();
                

                QuizPackageManager.Init();



                bool newVersion = _initPreferenceFile.IsNotCurrentVersion;

                MasterManager.Quiz.Init(_initPreferenceFile.GetInitFolder, newVersion);
            }
            catch (System.Exception exception)
            {
                QRDebug.ScreenMessageQueue.LogMessage(exception.Message + "\n" + exception.StackTrace);
            }

            MasterManager.Packages.InitPackagePool();
        }

        /// <summary>
        /// Called from OnApplicationQuit. A failure in the quiz or preference shutdown is logged,
        /// and the package pool shutdown and the log close still run.
        /// </summary>
        private void Finish()
        {
            try
            {
                QuizPackageManager.Finish();
                _initPreferenceFile.Finish();
            }
            catch (System.Exception exception)
            {
                QRDebug.ScreenMessageQueue.LogMessage(exception.Message + "\n" + exception.StackTrace);
            }

            MasterManager.Packages.FinishPackagePool();

            QRDebug.ScreenMessageQueue.LogMessage("Application: stop @ " + System.DateTime.Now + "\n");
            QRDebug.ScreenMessageQueue.LogLine();
            QRDebug.ScreenMessageQueue.FinishLog();
        }

        /// <summary>
        /// totaltime covers the time since Start. playtime only holds time added by
        /// DoGameStatisticsOnEndGame, so a game still in progress at quit is not counted. The
        /// framerate event is sent only if a counter is assigned.
        /// </summary>
        private void SendGameResults()
        {
            _gameStatistics.totalTime = System.DateTime.Now - _gameStatistics.startTime;

            string networkName = "gameplay";
            Dictionary<string, object> gameplayEventData = new Dictionary<string, object>();


            gameplayEventData.Add("totaltime", _gameStatistics.totalTime.TotalMinutes);
            gameplayEventData.Add("playtime", _gameStatistics.totalGamingTime.TotalMinutes);
            gameplayEventData.Add("gamesplayed", _gameStatistics.playedGames);
            gameplayEventData.Add("maxfloor", _gameStatistics.maxFloor);

            Analytics.CustomEvent(networkName, gameplayEventData);


            if (_frameRateCounter != null)
            {
                string networkNameFR = "framerate";

                gameplayEventData = new Dictionary<string, object>();

                gameplayEventData.Add("average", _frameRateCounter.GetAvgFPS);
                gameplayEventData.Add("avgmin", _frameRateCounter.GetMinAvgFPS);
                gameplayEventData.Add("avgmax", _frameRateCounter.GetMaxAvgFPS);
                gameplayEventData.Add("total", _frameRateCounter.GetFrameCount);
                gameplayEventData.Add("totalbelow20", _frameRateCounter.GetFrameCountBelow20fps);

                Analytics.CustomEvent(networkNameFR, gameplayEventData);
            }
        }

        /// <summary>
        /// Resets everything for a new run. The floor settings must be loaded before
        /// CurrentFloorSettings.Init, and Check must run before the settings are copied into the
        /// game data, so that the difficulty index is valid.
        /// </summary>
        private void PreInitGame()
        {
            _gameStatistics.playedGames++;
            _gameStatistics.startGamingTime = System.DateTime.Now;

            _gameStates.GameRestart();

            CameraSettings.Apply(_gameCamera, _settings._cameraSettings._current);

            _settings.Check();
            GetAvailableDungeonSettings();

            MasterManager.GameData.OnStartGameCopySettings(_settings);

            GetDungeonFloor._currentFloor = 1;
            CurrentFloorSettings.Init();

            ScoreData.ClearScoreData();

            _dungeonFloorAdapter.ClearFloorAndCharacters();
            ScoreData.ResetForNewFloor(GetDungeonFloor._currentFloor);

            StopVisualEffectsBeforeNewFloor();
            
            MasterManager.Upgrades.ResetAllUpgrades();

            // In trivia and tutorial modes, quiz progress starts over and the card pool is
            // refilled.
            if (CurrentDifficulty._trivia || IsInTutorialMode)
            {
                MasterManager.Quiz.ResetCurrentProgress();

                // AddCardToPool is called until it returns null, so every available card is added;
                // the empty body is intended.
                while (MasterManager.Quiz.AddCardToPool() != null)
                {

                }
            }
        }

        /// <summary>
        /// Generates a fresh dungeon map after PreInitGame; the player and monsters are placed
        /// afterwards by StartNewGameInitPlayfield.
        /// </summary>
        private void InitGame()
        {
            PreInitGame();

            _dungeonFloorAdapter.ClearFloorAndCharacters();

            _dungeonFloorAdapter.GenerateMap(DungeonFloor.MapType.Dungeon);
        }

        /// <summary>
        /// Clears tutorial mode before going to package selection, so the next package load starts
        /// a normal game.
        /// </summary>
        private void StartNewGame()
        {
            SetTutorialMode = false;
            GetGameStateStack.PushState(GameState.GameStateStack.State.RecentPackageSelection);
        }

        /// <summary>
        /// Only save slot 0 is used. PreInitGame resets the game before loading, so the save is
        /// applied to a clean state. If the slot is ready but loading fails, the slot is deleted
        /// and false is returned.
        /// </summary>
        private bool ResumeSaveGame()
        {
            int gameSlotIndex = 0;

            if (MasterManager.GameData.CheckGameSlotReady(gameSlotIndex))
            {

                PreInitGame();

                if (MasterManager.GameData.LoadSaveGame(gameSlotIndex))
                {
                    return true;
                }

                MasterManager.GameData.DeleteSaveGame(gameSlotIndex);
            }

            return false;
        }

        /// <summary>
        /// On success, the saved package ID is stored on the last pressed package button and the
        /// resume state is pushed; on failure, nothing changes.
        /// </summary>
        private void ResumeGame()
        {
            if (ResumeSaveGame())
            {
                QRDebug.ScreenMessageQueue.LogMessage("resume saved game");

                GuiPackageButton._last._packageId = MasterManager.GameData.PackageID;
                GetGameStateStack.PushState(GameState.GameStateStack.State.PackageProgressResume);
            }
        }

        /// <summary>
        /// Runs once a resumed game is confirmed. The slot 0 save is deleted, and a new one is
        /// written on focus loss or when the game is finished. Trivia and tutorial modes refill the
        /// card pool, while other modes reload package progress and rebuild the statistics from the
        /// restored score data. After a 1.25 s wait and the fade, Explore is pushed.
        /// </summary>
        public void OnStartResumeGame()
        {
            int gameSlotIndex = 0;
            MasterManager.GameData.DeleteSaveGame(gameSlotIndex);

            if (CurrentDifficulty._trivia || IsInTutorialMode)
            {

                MasterManager.Quiz.ResetCurrentProgress();

                while (MasterManager.Quiz.AddCardToPool() != null)
                {
                    ;
                }
            }
            else
            {
                MasterManager.Quiz.LoadPackageProgress();
                MasterManager.Quiz.UpdateStatisticsFromScoreData(MasterManager.GameData.ScoreData);
            }

            SetTutorialMode = false;

            _dungeonFloorAdapter.UpdateVisibility();

            _musicController.StartPlaylist("Explore");

            IsGameRunning = true;

            QRDebug.ScreenMessageQueue.LogMessage("saved game started!\n");

            StartCoroutine(InitSpecialPanelsAndStartGame(() => { GetGameStateStack.PushState(GameState.GameStateStack.State.Explore); }, true, 1.25f));
        }

        /// <summary>
        /// The player is placed on the stairs from the template selected by the player type's
        /// index. Setting IsGameRunning to true enables the LateUpdate floor checks and focus
        /// saving, and marks the score as not sent.
        /// </summary>
        private void StartNewGameInitPlayfield()
        {
            InitGame();
            _dungeonFloorAdapter._dungeonFloor.CreatePlayerOnStairs(MasterPool.CharacterTemplatePool.GetPlayerList[(int)_settings._playerType], false);
            
            _dungeonFloorAdapter.PopulateDungeon();
            _dungeonFloorAdapter.UpdateVisibility();

            _musicController.StartPlaylist("Explore");

            IsGameRunning = true;

            QRDebug.ScreenMessageQueue.LogMessage("game started!\n");
        }

        /// <summary>
        /// If the tutorial package cannot be loaded, TutorialPlayed is set to 2 and a normal new
        /// game starts instead.
        /// </summary>
        private void StartTutorial()
        {
            SetTutorialMode = true;
            MasterManager.Quiz.LoadNewPackage(_tutorialPackage);

            if (MasterManager.Quiz.DidSucceed)
            {
                StartNewGameInitPlayfield();
                QRDebug.ScreenMessageQueue.LogMessage("start tutorial");
                GetGameStateStack.PushState(GameState.GameStateStack.State.TutorialStart);
            }
            else
            {
                QRDebug.ScreenMessageQueue.LogMessage("unable to start tutorial. tutorial package missing.");
                GamePrefs.SetInt("TutorialPlayed", 2);
                StartNewGame();
            }
        }

        /// <summary>
        /// Sends the session analytics before asking the app to quit; shutdown itself happens in
        /// OnApplicationQuit through Finish.
        /// </summary>
        public void ApplicationQuit()
        {
            SendGameResults();
            SendOSLanguage();

            Application.Quit();
        }

        public void OnApplicationQuit()
        {
            Finish();
        }

        public void SaveGame()
        {
            SaveCurrentGame(0);
        }

        /// <summary>
        /// Does not save during the tutorial, without a player, or when the player is defeated.
        /// Quiz package progress is saved before the game data.
        /// </summary>
        private void SaveCurrentGame(int gameSlotIndex)
        {
            if (IsInTutorialMode)
            {
                return;
            }

            if (_dungeonFloorAdapter.GetPlayer == null)
            {
                return;
            }
            else if (_dungeonFloorAdapter.GetPlayer.GetCharacter.IsDefeated())
            {
                return;
            }

            MasterManager.Quiz.SavePackageProgress();
            MasterManager.GameData.SaveCurrentGame(gameSlotIndex);
        }

        /// <summary>
        /// Only acts while a game runs and the local player is not defeated. Losing focus writes
        /// slot 0, and regaining focus deletes it, so a save of a running game exists only while
        /// the app is in the background.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (IsGameRunning && !_dungeonFloorAdapter._dungeonFloor.GetLocalPlayer._character.IsDefeated())
            {
                int gameSlotIndex = 0;

                if (focusStatus)
                {
                    MasterManager.GameData.DeleteSaveGame(gameSlotIndex);
                }
                else
                {
                    SaveCurrentGame(gameSlotIndex);
                }
            }
        }

        /// <summary>
        /// Adds this game's play time to the session total and raises the highest floor reached.
        /// Any exception while recording the package entry is swallowed, so the "lastgame",
        /// "player" and per-skill events are still sent.
        /// </summary>
        private void DoGameStatisticsOnEndGame()
        {
            System.TimeSpan gamingTime = System.DateTime.Now - _gameStatistics.startGamingTime;
            
            _gameStatistics.totalGamingTime += gamingTime;
            _gameStatistics.maxFloor = Mathf.Max(_dungeonFloorAdapter._dungeonFloor._currentFloor, _gameStatistics.maxFloor);

            try
            {
                GameStatistics.PackageFloor packageFloor = new GameStatistics.PackageFloor();
                packageFloor.maxFloor = _dungeonFloorAdapter._dungeonFloor._currentFloor;
                packageFloor.packageName = MasterManager.Quiz.GetLoadedPackageName;

                _gameStatistics.packageFloor.Add(packageFloor);
            }
            catch (System.Exception)
            { }


            // The local player's character is cast to Player, so this requires that character to
            // be a Player.
            Player player = (Player)GetDungeonFloor.GetLocalPlayer._character;

            string networkName = "lastgame";
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("time", gamingTime.TotalMinutes);
            eventData.Add("floor", GetDungeonFloor._currentFloor);
            eventData.Add("score", player.Score);
            eventData.Add("freed", player.AnimalsFreed);
            eventData.Add("hp", player.Hitpoints.Current);
            eventData.Add("hpmax", player.Hitpoints.Max);

            eventData.Add("gp", player.Geniuspoints.Current);
            eventData.Add("gpmax", player.Geniuspoints.Max);

            Analytics.CustomEvent(networkName, eventData);

            string networkNamePlayer = "player";
            eventData = new Dictionary<string, object>();
            eventData.Add("hp", player.Hitpoints.Current);
            eventData.Add("hpmax", player.Hitpoints.Max);
            eventData.Add("gp", player.Geniuspoints.Current);
            eventData.Add("gpmax", player.Geniuspoints.Max);
            eventData.Add("dmg.normal", player.Damage._normal);
            eventData.Add("dmg.critical", player.Damage._critical);
            eventData.Add("skills.quiz", player._questionSkills.Count);
            eventData.Add("skills.dungeon", player._dungeonSkills.Count);

            Analytics.CustomEvent(networkNamePlayer, eventData);

            foreach (var skill in player._dungeonSkills)
            {
                string networkNameDSkill = "dungeonskill";
                eventData = new Dictionary<string, object>();
                eventData.Add("name", skill.AssetName);

                Analytics.CustomEvent(networkNameDSkill, eventData);
            }

            foreach (var skill in player._questionSkills)
            {
                string networkNameQSkill = "quizskill";
                eventData = new Dictionary<string, object>();
                eventData.Add("name", skill.AssetName);

                Analytics.CustomEvent(networkNameQSkill, eventData);
            }
        }

        /// <summary>
        /// Takes the first child of the hook, returns it to the pool with a reset transform and
        /// disables it, so the hook must have at least one child.
        /// </summary>
        public void DetachTweetingStars(GameObject tweetingStarsHook)
        {
            Transform starObject = tweetingStarsHook.transform.GetChild(0);

            starObject.parent = _TweetingStarsPool.transform;
            starObject.localScale = Vector3.one;
            starObject.position = Vector3.zero;
            starObject.rotation = Quaternion.identity;

            starObject.gameObject.SetActive(false);
        }

        /// <summary>
        /// A single "TweetingStars" object is shared. If it is attached somewhere else, that parent
        /// is detached first, which assumes the star is its parent's first child. It is then
        /// attached to the hook at half scale and enabled.
        /// </summary>
        public void AttachTweetingStart(GameObject tweetingStarsHook)
        {
            Transform starObject = _TweetingStarsPool.GetGraphicAssetByID("TweetingStars").transform;
            if (starObject.parent != _TweetingStarsPool.transform)
            {
                DetachTweetingStars(starObject.parent.gameObject);
            }

            starObject.parent = tweetingStarsHook.transform;
            starObject.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            starObject.localPosition = Vector3.zero;
            starObject.localRotation = Quaternion.identity;

            starObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// Resets the stack to Menu and prewarms the special panels after 0.5 s, with no fade. No
        /// callback is given, and none would run without a fade.
        /// </summary>
        public void OnStartupFinished()
        {
            GetGameStateStack.ResetStateStack(GameState.GameStateStack.State.Menu);
            StartCoroutine(InitSpecialPanelsAndStartGame(null, false, 0.5f));
        }

        public void OnConnectToGameServices()
        {
            _gameServiceLogin.enabled = true;
        }

        #region OnEscapeActions

        public void OnEscapeBackPopState()
        {
            GetGameStateStack.PopState();
        }

        #endregion


        #region OnGameEndActions

        /// <summary>
        /// In trivia mode, the stored package progress is reloaded, dropping this run's progress;
        /// in other modes, the progress is saved.
        /// </summary>
        private void GameOverHandlePackageProgress()
        {
            if (CurrentDifficulty._trivia)
            {
                MasterManager.Quiz.LoadPackageProgress();
            }
            else
            {
                MasterManager.Quiz.SavePackageProgress();
            }
        }

        /// <summary>
        /// Tutorial games skip score finalising and statistics. Clearing IsGameRunning stops the
        /// LateUpdate floor checks and focus saving.
        /// </summary>
        private void GameOverCleanUp()
        {
            if (!IsInTutorialMode)
            {
                ScoreData.FinalizeScoreData();

                DoGameStatisticsOnEndGame();
            }

            GameOverHandlePackageProgress();

            _dungeonFloorAdapter._dungeonFloorView.ClearScene(false);

            IsGameRunning = false;
            QRDebug.ScreenMessageQueue.LogMessage("game ended!\n");
        }

        /// <summary>
        /// Saves slot 0 before cleanup, so the finished game can be resumed later from the menu,
        /// then resets the stack to Menu.
        /// </summary>
        public void OnFinishCurrentGame()
        {
            int gameSlotIndex = 0;
            SaveCurrentGame(gameSlotIndex);

            GameOverCleanUp();

            _gameStateStack.ResetStateStack(GameState.GameStateStack.State.Menu);
        }

        public void OnFinalResultMore()
        {
            GetGameStateStack.PushState(GameState.GameStateStack.State.FinalResultAdvanced);
        }

        public void OnFinalResult()
        {
            GetGameStateStack.PushState(GameState.GameStateStack.State.FinalResult);
            _dungeonFloorAdapter._dungeonFloorView.ClearScene(false);
        }

        /// <summary>
        /// Shows PreFinalResult, and after a 2 s coroutine wait pushes FinalResult and clears the
        /// scene, as OnFinalResult does at once.
        /// </summary>
        public void OnFinalResultDelay()
        {
            GetGameStateStack.PushState(GameState.GameStateStack.State.PreFinalResult);
            StartCoroutine(ShowFinalResultCoRoutine());
        }

        IEnumerator ShowFinalResultCoRoutine()
        {
            yield return new WaitForSeconds(2.0f);
            GetGameStateStack.PushState(GameState.GameStateStack.State.FinalResult);
            _dungeonFloorAdapter._dungeonFloorView.ClearScene(false);
            yield return null;
        }

        /// <summary>
        /// Does nothing unless a package with a leaderboard has been named.
        /// </summary>
        public void OnRankings()
        {
            if (!string.IsNullOrEmpty(_packageWithLeaderboard))
            {
                _guiPlayerRanking.enabled = true;
                _guiPlayerRanking.Reset();
            }
        }

        /// <summary>
        /// Cleans up the current run and builds a new playfield with the package already loaded,
        /// then fades without a wait and pushes Explore.
        /// </summary>
        public void OnRetryGame()
        {
            GameOverCleanUp();

            StartNewGameInitPlayfield();

            StartCoroutine(InitSpecialPanelsAndStartGame(() => { GetGameStateStack.PushState(GameState.GameStateStack.State.Explore); }, true, 0));
        }

        #endregion

        /// <summary>
        /// Called once a floor's chests are all opened. If no question has been asked yet, outside
        /// trivia and tutorial modes, the first template of the "Maki NOMOVE" bestiary type is
        /// spawned at the floor exit with a sound.
        /// </summary>
        private void CheckQuestionAsked()
        {
            if (CurrentDifficulty._trivia || IsInTutorialMode)
            {
                return;
            }

            if (ScoreData._questionsAsked == 0)
            {
                CharacterTemplate maki = MasterPool.CharacterTemplatePool.GetBestiaryByType("Maki NOMOVE")[0];
                _dungeonFloorAdapter._dungeonFloor.TutorialCreateCharacter(maki, CurrentFloorSettings.exit);
                MasterAudio.PlaySound("MonsterAppear");
            }
        }

        /// <summary>
        /// Floor completion check. On a normal floor, the exit unlocks once no chests remain; on a
        /// boss floor, it unlocks once no vincible beasts remain. Clearing hasLimit in the same
        /// frame makes this block, and CheckQuestionAsked, run only once per floor.
        /// </summary>
        private void LateUpdate()
        {
            if (IsGameRunning && (_dungeonFloorSettings != null))
            {
                if (CurrentFloorSettings.hasLimit)
                {
                    bool isBossRoom = CurrentFloorSettings.IsBossRoom;
                    bool hasOpenedAllChests = (!isBossRoom && !(CurrentFloorSettings.currentNumChest > 0));
                    bool hasDefeatedBoss = (isBossRoom && (_dungeonFloorAdapter._dungeonFloor.GetNumVincibleBeasts <= 0));

                    if (hasOpenedAllChests || hasDefeatedBoss)
                    {
                        if (hasDefeatedBoss)
                        {
                            // BossDefeated is pushed after Upgrade, so it is the top state.
                            GetGameStateStack.PushState(GameState.GameStateStack.State.Upgrade);
                            GetGameStateStack.PushState(GameState.GameStateStack.State.BossDefeated);
                        }
                        // unblock shrine
                        CurrentFloorSettings.hasLimit = false;
                        // The exit cell becomes a NextFloor tile, and the static door reference is
                        // cleared after its open animation starts.
                        _dungeonFloorAdapter._dungeonFloor._map.SetCell(CurrentFloorSettings.exit, Tools.LevelGenerator.Map.Tile.NextFloor);
                        DungeonFloorSettings._door.GetComponent<Animation>().Play("open");
                        DungeonFloorSettings._door = null;
                    }

                    if (hasOpenedAllChests)
                    {
                        CheckQuestionAsked();
                    }
                }

                KeyCommandsPathRecodring();
                KeyCommandsMesse();
                KeyCommandsGodMode();
                KeyCommandsDebug();
                KeyCommandsTimeScale();
            }

            // The current state is updated every frame, including menus, where no game is running.
            if (GetGameStateStack.GetCurrentGameState != null)
            {
                GetGameStateStack.GetCurrentGameState.Update();
            }
        }

        private void KeyCommandsPathRecodring()
        {
        }

        private void KeyCommandsMesse()
        {
        }

        private void KeyCommandsGodMode()
        {
        }

        private void KeyCommandsDebug()
        {
        }

        private void KeyCommandsTimeScale()
        {
        }

        /// <summary>
        /// Removes all Go tweens and force-stops the freeze and monster spawn effects, so that none
        /// of them carry over to the new floor.
        /// </summary>
        public void StopVisualEffectsBeforeNewFloor()
        {
            Go.removeAllTweens();
            _visualEffectPool.ForceStopAllEffect("DSFreeze");
            _visualEffectPool.ForceStopAllEffect("MonsterSpawn");
        }

        public void OnDungeonSkillButtonPressed()
        {
            GuiSkillButton button = UIButton.current.GetComponent<GuiSkillButton>();
            ApplyDungeonSkill();
        }

        /// <summary>
        /// The skill comes from the static current skill button. A nearest enemy is looked up only
        /// when the floor has beasts, otherwise the target is null. A hit or follow plays the
        /// effect from the player to the beast, a miss plays it on the player, and other results
        /// play only the magic animation. The wait skill always ends the player's round and hands
        /// the turn to the enemies, whatever the result.
        /// </summary>
        private void ApplyDungeonSkill()
        {
            GuiSkillButton button = GuiSkillButton._current;

            DungeonSkill skill = button._skill as DungeonSkill;

            DungeonPlayerAdapter player = _dungeonFloorAdapter.GetPlayer;
            DungeonCharacterAdapter beast = (GetDungeonFloor.GetBeasts.Count == 0 ? null : player.GetNearestEnemy(skill));
            DungeonCharacter beastDungeonCharacter = ((beast == null) ? null : beast.GetDungeonCharacter);

            DungeonSkill.ApplyResult applySkillResult = skill.Apply(player.GetDungeonCharacter, beastDungeonCharacter);

            if (applySkillResult != DungeonSkill.ApplyResult.Failed)
            {
                player.GetDungeonView.PlayMagic();

                string effectID = skill.AssetName;

                switch (applySkillResult)
                {
                    case DungeonSkill.ApplyResult.FollowCharacter:
                    case DungeonSkill.ApplyResult.HitMonster:
                        {
                            _visualEffectPool.StartVisualEffect(effectID, player, beast, _dungeonFloorAdapter, player.RemoveVFXOnFinish);
                        }
                        break;

                    case DungeonSkill.ApplyResult.MissedMonster:
                        {
                            _visualEffectPool.StartVisualEffect(effectID, player, player, _dungeonFloorAdapter, player.RemoveVFXOnFinish);
                        }
                        break;
                }
            }


            if (skill.GetType() == typeof(DungeonSkillWait))
            {
                player.GetDungeonCharacter.NextRound();
                GameState.GameStateStack.State.Explore.SetTurnEnemyMove();
            }
        }

        public void OnQuestionSkillButtonPressed()
        {
            GuiSkillButton button = UIButton.current.GetComponent<GuiSkillButton>();
            ApplyQuestionSkill();
        }

        /// <summary>
        /// The current state is cast to the quiz state, which is null outside a quiz; the skill
        /// receives that value as it is.
        /// </summary>
        public void ApplyQuestionSkill()
        {
            GuiSkillButton button = GuiSkillButton._current;
            QuestionSkill skill = button._skill as QuestionSkill;
            GameState.GameStateQuiz gameState = GetGameStateStack.GetCurrentGameState as GameState.GameStateQuiz;
            Player player = (Player)_dungeonFloorAdapter.GetPlayer.GetCharacter;
            skill.Apply(player, gameState);
        }

        public void OnExploreOpenPack()
        {
            GetGameStateStack.PushState(GameState.GameStateStack.State.Backpack);
        }

        /// <summary>
        /// Invokes the delegate at once, in the same call.
        /// </summary>
        private void DelayMethodCall(DelayedMethod delayedMethod)
        {
            delayedMethod();
        }

        private void DelayMethodPushCall(GameState.AbstractGameState gameState)
        {
            GetGameStateStack.PushState(gameState);
        }

        private string _language;

        public bool CheckContentOnLanguageChange()
        {
            return _contentManager.CheckContentOnLanguageChange();
        }

        /// <summary>
        /// The getter and setter both go through _instance. An unsupported value becomes English
        /// before it is stored and passed to the remote package UI and NGUI Localization.
        /// </summary>
        public static string Language
        {
            get
            {
                return _instance._language;
            }

            set
            {
                if (!Tools.Languages.LanguageSupport.SupportsLanguage(value))
                {
                    value = "English";
                }

                _instance._language = value;

                MasterManager.Packages.RemotePackagePool.SetUILanguage(value);

                Localization.language = value;
            }
        }

        private bool _widescreen;
        /// <summary>
        /// Computed once in Awake from the screen size at startup.
        /// </summary>
        public static bool IsWidescreen
        {
            get
            {
                return _instance._widescreen;
            }
        }

        /// <summary>
        /// Guards the one-time activation and InitView pass in InitSpecialPanelsAndStartGame.
        /// </summary>
        private bool _initSpecialPanelsDone = false;

        #region GameMenuCallbacks

        public static GameData.ScoreData GetScoreData
        {
            get
            {
                return MasterManager.GameData.ScoreData;
            }
        }

        public void OnMenuHerosInn()
        {
            GetGameStateStack.PushState(GameState.GameStateStack.State.MenuHerosInn);
        }

        /// <summary>
        /// TutorialPlayed 0, the default, plays the tutorial and stores 1, so later new games skip
        /// it. A value of 2, set when the tutorial package failed to load, tries the tutorial every
        /// time and is kept. A value of 1 goes straight to the content check, which calls
        /// StartNewGame.
        /// </summary>
        public void OnMenuNewGame()
        {
            int newGameAfterTutorial = GamePrefs.GetInt("TutorialPlayed", 0);
            bool playTutorialOnNewGame = (newGameAfterTutorial != 1);
            if (playTutorialOnNewGame)
            {
                SetTutorialMode = true;
                GetGameStateStack.PushState(GameState.GameStateStack.State.TutorialStart);
                if (newGameAfterTutorial != 2)
                {
                    GamePrefs.SetInt("TutorialPlayed", 1);
                }
            }
            else
            {
                _contentManager.CheckContentAvailability(StartNewGame);
            }
        }

        /// <summary>
        /// When triggered by a button, that button becomes the last package button, which
        /// ResumeGame then updates with the saved package ID.
        /// </summary>
        public void OnMenuResumeGame()
        {
            if (UIButton.current != null)
            {
                GuiPackageButton._last = UIButton.current.GetComponent<GuiPackageButton>();
            }
            DelayMethodCall(ResumeGame);
        }

        public void OnMenuSettings()
        {
            DelayMethodPushCall(GameState.GameStateStack.State.Settings);
        }

        public void OnMenuCredits()
        {
            DelayMethodPushCall(GameState.GameStateStack.State.Credits);
        }

        public void OnMenuTutorial()
        {
            DelayMethodCall(StartTutorial);
        }

        #endregion


        #region SelectLanguageCallbacks

        /// <summary>
        /// Re-initialises the quiz with the new-version flag forced on.
        /// </summary>
        public void OnResetAllGameProgress()
        {
            MasterManager.Quiz.Init(_initPreferenceFile.GetInitFolder, true);
        }

        #endregion


        #region BackPressedCallback

        public void OnBackPressedPopState()
        {
            DelayMethodCall(GetGameStateStack.PopState);
        }

        #endregion


        #region OnTutorialActions

        /// <summary>
        /// Uses the default fade with no wait, then pushes the Tutorial state.
        /// </summary>
        public void OnTutorialPackageLoadSuccess()
        {
            StartNewGameInitPlayfield();

            StartCoroutine(InitSpecialPanelsAndStartGame(() => { GetGameStateStack.PushState(GameState.GameStateStack.State.Tutorial); }));
        }

        /// <summary>
        /// Pops the tutorial state and cleans up; the tutorial branch skips scores and statistics.
        /// StartNewGame then clears tutorial mode and opens package selection.
        /// </summary>
        public void OnTutorialFinished()
        {
            GetGameStateStack.PopState();
            GameOverCleanUp();
            StartNewGame();
        }

        #endregion


        #region OnPackageSelectedCallback

        /// <summary>
        /// After a tutorial has been watched, the preference keys starting with "Monster." plus the
        /// stored language are deleted once, before the first real game. After the fade, the
        /// callback pops the current state and pushes Explore.
        /// </summary>
        public void OnPackageLoadSuccess()
        {
            if (_wasTutorialWatched)
            {
                string keyPrefix = "Monster." + GamePrefs.GetString("Language");
                GamePrefs.DeleteKeyStartsWith(keyPrefix);
                _wasTutorialWatched = false;
            }

            SetTutorialMode = false;

            StartNewGameInitPlayfield();

            StartCoroutine(InitSpecialPanelsAndStartGame(() =>
            {
                GetGameStateStack.PopState();
                GetGameStateStack.PushState(GameState.GameStateStack.State.Explore);
            }));
        }

        #endregion

        /// <summary>
        /// The top consume button panel stays active for the whole coroutine. On the first call
        /// only, every special panel asset is activated and those with an AbstractGuiPanel get
        /// InitView; on every call, all of them are then deactivated. The callback runs only when
        /// doFadeOut is true.
        /// </summary>
        private IEnumerator InitSpecialPanelsAndStartGame(VoidVoidDelegate callback, bool doFadeOut = true, float wait = 0)
        {
            _topConsumeButtonPanel.gameObject.SetActive(true);
            if (wait != 0)
            {
                yield return new WaitForSeconds(wait);
            }

            GameState.GameStateStack.State.Explore.PreviewSkillPanel();
            yield return new WaitForEndOfFrame();

            // Waits a frame between activation and InitView, and several frames afterwards, so the
            // panels finish their setup before they are hidden again.
            if (!_initSpecialPanelsDone)
            {
                _initSpecialPanelsDone = true;

                foreach (var asset in _specialPanelAssets._graphicAssetIDLink)
                {
                    NGUITools.SetActive(asset._assetView, true);
                }
                yield return new WaitForEndOfFrame();

                foreach (var asset in _specialPanelAssets._graphicAssetIDLink)
                {
                    AbstractGuiPanel view = asset._assetView.GetComponent<AbstractGuiPanel>();
                    if (view != null)
                    {
                        view.InitView();
                    }
                }
                yield return new WaitForEndOfFrame();

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            foreach (var asset in _specialPanelAssets._graphicAssetIDLink)
            {
                NGUITools.SetActive(asset._assetView, false);
            }
            yield return new WaitForEndOfFrame();

            yield return new WaitForEndOfFrame();

            if (doFadeOut)
            {
                float fadeOut = 1;

                // The panel is captured before the callback runs, so its alpha is restored even if
                // the callback changes the current state.
                UIPanel panel = GetGameStateStack.GetCurrentGameState._uiPanels[0];

                // The alpha drops by deltaTime each frame from 1, so the fade lasts about one
                // second; at 60 fps that is about 60 frames. The last value can be slightly
                // negative before it is reset to 1.
                while (fadeOut > 0)
                {
                    fadeOut -= Time.deltaTime;
                    panel.alpha = fadeOut;
                    yield return new WaitForEndOfFrame();
                }
                if (callback != null)
                {
                    callback();
                }
                panel.alpha = 1;
            }

            _topConsumeButtonPanel.gameObject.SetActive(false);
        }
    }
}
