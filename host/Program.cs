// The start program: serves the content, opens the game (Boot) and runs it, printing what the player would see.
using System;
using System.IO;
using GameServerStandIn;
using Photon.MmoDemo.Client;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// dotnet run --project host [-- --server] [--play] [--frames N] [--address host:port]
    /// --server also runs the game server stand-in in this process; --play presses Play on the
    /// connection panel; --frames stops after N frames (default: until the game quits);
    /// --address connects to that master server (ConnectionPanel's Custom server type) instead of
    /// localhost.
    /// </summary>
    public static class Program
    {
        private const int ContentPort = 8080;

        public static int Main(string[] args)
        {
            bool runServer = false, play = false;
            int frames = int.MaxValue;
            string address = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--server":
                        runServer = true;
                        break;
                    case "--play":
                        play = true;
                        break;
                    case "--frames" when int.TryParse(value, out frames):
                        i++;
                        break;
                    case "--address" when value != null:
                        address = value;
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine("Usage: Host [--server] [--play] [--frames N] [--address host:port]");
                        return 2;
                }
            }

            string dataPath = Path.Combine(Path.GetTempPath(), "host-" + Environment.ProcessId);
            Server server = null;
            if (runServer)
            {
                server = new Server();
                server.Log = line => Console.WriteLine("  server: " + line);
                server.Start();
            }

            ContentServer.Start(ContentPort);
            PlayerLoop.LogToConsole = false;
            using (var watch = new Watch(Console.WriteLine))
            {
                Boot.Configure(dataPath, address);
                Boot.CreateScene();
                bool pressed = !play;
                int ran = Boot.Run(frames, () =>
                {
                    watch.Poll();
                    pressed = pressed || Boot.PressPlay();
                });
                watch.Poll();

                Game game = GameController.Instance.Game;
                Console.WriteLine("Ran " + ran + " frames" + (PlayerLoop.HasQuit ? " (quit)" : string.Empty) + "; level \"" + Application.loadedLevelName
                                  + "\"; world " + (game.WorldData != null ? game.WorldData.Type + " entered" : "not entered") + "; " + watch.Exceptions + " exceptions");
                ContentServer.Stop();
                if (server != null)
                {
                    server.Stop();
                }

                Directory.Delete(dataPath, true);
                return watch.Exceptions == 0 ? 0 : 1;
            }
        }
    }
}
