// Stand-in for the game's servers on loopback: wires the game server, the server-browser registry and
// the community backend to the environment and the console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using ENet;
using Landfall.Network;

namespace StandInServers
{
    public static class Program
    {
        // The browser and quick match list servers of the client's own build.
        private static readonly string ClientVersion = ServerConnector.APP_VERSION;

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
                    string answer = line.StartsWith("register", StringComparison.OrdinalIgnoreCase) ? Register(registry, game, line) : game.Execute(line);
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

        // "register <name> [SOLO|SQUAD|DUO] [password]": the game server lists itself in the server browser,
        // as a dedicated server of the client's build does through ServerBrowserRegisterClient.
        private static string Register(BrowserRegistry registry, GameServer game, string line)
        {
            List<string> parts = Fields.Split(line);
            MatchMode mode = MatchMode.SOLO;
            if (parts.Count < 2 || parts.Count > 2 && !Enum.TryParse(parts[2], true, out mode))
                return "usage: register <name> [SOLO|SQUAD|DUO] [password]";
            BrowserRegistry.Entry entry = new BrowserRegistry.Entry
            {
                Ip = "127.0.0.1", Port = game.Port, MaxPlayers = GameServer.MaxPeers, Name = parts[1], Version = ClientVersion, Description = "",
                Mode = mode, GameMode = game.Mode.ToString(), Password = parts.Count > 3 ? parts[3] : ""
            };
            return registry.Add(entry) ? "registered '" + entry.Name + "'" : "refused: bad words";
        }

        private static string Setting(string name, string fallback)
        {
            return Environment.GetEnvironmentVariable(name) ?? fallback;
        }
    }
}
