// Stand-in for the game's servers on loopback: wires the game server, the server-browser registry and
// the community backend to the environment and the console.
using System;
using System.Collections.Concurrent;
using System.Threading;
using ENet;

namespace StandInServers
{
    public static class Program
    {
        public static void Main()
        {
            ushort gamePort = ushort.Parse(Setting("GAME_SERVER_PORT", "7777"));
            ushort relayPort = ushort.Parse(Setting("RELAY_PORT", "7778"));
            ushort registryPort = ushort.Parse(Setting("REGISTRY_PORT", "24124"));
            ushort backendPort = ushort.Parse(Setting("BACKEND_PORT", "5080"));
            GameMode mode = Enum.Parse<GameMode>(Setting("GAME_MODE", nameof(GameMode.BattleRoyale)), true);

            Library.Initialize();
            GameServer game = new GameServer(gamePort, relayPort, Console.Out, mode);
            BrowserRegistry registry = new BrowserRegistry(registryPort, Console.Out);
            CommunityBackend backend = new CommunityBackend(backendPort, registry, game, Console.Out);
            game.Start();
            registry.Start();
            backend.Start();
            Console.WriteLine("type help for the commands");

            // Lines are read on their own thread and run on the polling one, which owns ENet. At the
            // end of the input the servers keep running until they are stopped (Ctrl+C).
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Enqueue(line);
            }) { IsBackground = true }.Start();
            bool running = true;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                running = false;
            };
            while (running)
            {
                game.Poll();
                registry.Poll();
                while (lines.TryDequeue(out string line))
                {
                    string answer = game.Execute(line);
                    if (answer.Length > 0)
                        Console.WriteLine(answer);
                }
                Thread.Sleep(1);
            }
            backend.Stop();
            registry.Stop();
            game.Stop();
            Library.Deinitialize();
        }

        private static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }
    }
}
