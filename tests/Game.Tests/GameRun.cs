using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The game started as the host starts it, on a data folder of its own, driven by the host's
    /// typed commands.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _standardError = Console.Error;
        private readonly TextWriter _standardOutput = Console.Out;
        private readonly Host.Program _program;
        public readonly string _dataFolder;

        public GameRun(string dataFolder = null, int seed = 1)
        {
            _dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            ForgetEarlierRuns(seed);
            Console.SetError(_log);
            // What the stand-ins print to standard output joins the host's output, as in the host.
            Console.SetOut(_output);
            _program = new Host.Program(_output, _dataFolder);
        }

        /// <summary>
        /// Each run is a new start of the program, as a new process would be: the game's static
        /// managers and folders, made once per process, are dropped.
        /// </summary>
        private static void ForgetEarlierRuns(int seed)
        {
            foreach (Type type in new[] { typeof(MasterManager), typeof(MasterPool) })
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    field.SetValue(null, null);
                }
            }
            foreach (Type type in new[] { typeof(Model.Quiz.QuizRemotePackagePool), typeof(Model.Quiz.QuizQuizletPackagePool), typeof(Tools.Languages.LanguageSupport) })
            {
                type.GetField("_downloadPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            typeof(Model.Quiz.QuizPackageManager).GetField("_tempPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Each dungeon floor hooks this static event; an earlier run's floor would take the summons.
            typeof(Model.RPG.Characters.AttackAbilities.SummonAbility).GetField("HandleSummonCharacter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // One seed a run (as GAME_SEED gives the host), so a test meets the same game each time.
            typeof(UnityEngine.Random).GetField("_random", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(seed));
            typeof(MathExtension.MathTools).GetField("_random", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            global::MasterAudio.MasterVolumeLevel = 1f;
            global::MasterAudio.PlaylistMasterVolume = 1f;
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            int start = _output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                _program.Run(command);
            }
            return _output.ToString().Substring(start);
        }

        /// <summary>The commands of a script in host/ (comments left out).</summary>
        public static string[] Script(string name)
        {
            DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "host", name)))
            {
                folder = folder.Parent;
            }
            return Array.FindAll(File.ReadAllLines(Path.Combine(folder.FullName, "host", name)), line => line.Trim().Length > 0 && !line.StartsWith("#"));
        }

        public string Screen()
        {
            return Host.Program.Screen();
        }

        public Core.Game Game
        {
            get { return Core.Game.Instance; }
        }

        public GameState.AbstractGameState State
        {
            get { return Core.Game.GetGameStateStack.GetCurrentGameState; }
        }

        /// <summary>The program ends as the host ends it after its last command: the game hears that the application quits.</summary>
        public void Quit()
        {
            Application.Quit();
        }

        /// <summary>The engine's log (standard error) of this run.</summary>
        public string Log
        {
            get { return _log.ToString(); }
        }

        /// <summary>Ends the run; a run whose engine log holds an exception fails its test.</summary>
        public void Dispose()
        {
            EngineLoop.Reset();
            Console.SetError(_standardError);
            Console.SetOut(_standardOutput);
            Assert.DoesNotContain("Exception: ", Log);
        }
    }
}
