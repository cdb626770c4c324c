using System;
using System.IO;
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
        public readonly StringWriter _output = new StringWriter();
        public readonly Host.Program _program;
        public readonly string _dataFolder;

        public GameRun(string dataFolder = null)
        {
            _dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            _program = new Host.Program(_output, _dataFolder);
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

        public void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
