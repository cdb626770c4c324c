using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
    /// <summary>
    /// The content server stand-in, started for the whole test run in this process on a free port
    /// of this machine, with the game's server settings pointed at it before any game code runs.
    /// </summary>
    public static class ContentServerRun
    {
        private static HttpListener _listener;
        private static int _port;

        [ModuleInitializer]
        public static void Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Restart();
            string address = "http://127.0.0.1:" + _port;
            Environment.SetEnvironmentVariable("PACKAGE_SERVER", address + ContentServer.Program.PackagePrefix);
            Environment.SetEnvironmentVariable("FLASHCARD_SERVER", address + ContentServer.Program.FlashcardPrefix);
        }

        /// <summary>Serves again on the same port after Stop.</summary>
        public static void Restart()
        {
            _listener = ContentServer.Program.Start(_port, Path.Combine(AppContext.BaseDirectory, "data"));
        }

        public static void Stop()
        {
            _listener.Close();
        }
    }
}
