// Stands in for the game's servers: starts the master and game server on 127.0.0.1 and runs until stopped.
using System;
using System.Threading;

namespace GameServerStandIn
{
    /// <summary>
    /// dotnet run --project stubs/GameServer [-- --master-port N --game-port N --data DIR]
    /// Defaults: master 29372 (ConnectionPanel's localhost entry), game 5055 (the port the client
    /// appends), the built-in definitions. Ctrl+C stops it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int masterPort = Server.DefaultMasterPort;
            int gamePort = Server.DefaultGamePort;
            var data = new GameData();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--master-port" when int.TryParse(value, out masterPort):
                    case "--game-port" when int.TryParse(value, out gamePort):
                        i++;
                        break;
                    case "--data" when value != null:
                        data.Load(value);
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine("Usage: GameServer [--master-port N] [--game-port N] [--data DIR]");
                        return 2;
                }
            }

            var server = new Server(data);
            server.Start(masterPort, gamePort);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
