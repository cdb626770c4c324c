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
        public static HttpListener _listener;
        public static string _address;

        [ModuleInitializer]
        public static void Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener = ContentServer.Program.Start(port, Path.Combine(AppContext.BaseDirectory, "data"));
            _address = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("PACKAGE_SERVER", _address + ContentServer.Program.PackagePrefix);
            Environment.SetEnvironmentVariable("FLASHCARD_SERVER", _address + ContentServer.Program.FlashcardPrefix);
        }
    }
}
