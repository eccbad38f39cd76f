using System;
using System.IO;
using System.Threading;
using ENet;
using Landfall.Network;
using Landfall.TABG;
using StandInServers;
using UnityEngine;
using Xunit;

public class ServerBrowserRegistrationTests
{
    // Runs the client against the registry until the browser connection closes; returns the client's log.
    private static string Register(ServerBrowserRegisterClient client, BrowserRegistry registry)
    {
        // The client reports by writing to the console. Output is restored in finally even if the
        // run throws.
        TextWriter stdout = Console.Out, stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Console.SetError(log);
        try
        {
            client.AttemptRegister("127.0.0.1", 17102);
            // The client and the registry take turns on this thread, for at most 400 rounds of 5
            // ms.
            for (int i = 0; i < 400 && !log.ToString().Contains("Disconnected to Browser Register Server"); i++)
            {
                client.Update();
                registry.Poll();
                Thread.Sleep(5);
            }
        }
        finally
        {
            Console.SetOut(stdout);
            Console.SetError(stderr);
        }
        return log.ToString();
    }

    [Fact]
    public void AnAcceptedServerIsRegisteredAndListedByTheCommunityBackend()
    {
        EngineHost.Reset();
        // ENet has to be initialized before any host is created.
        Library.Initialize();
        CommunityBackend backend = Loopback.Backend(null, out BrowserRegistry registry);
        backend.Start();
        try
        {
            // The accented name checks that non-ASCII text arrives exactly as sent.
            ServerBrowserRegisterClient client = new ServerBrowserRegisterClient(24, "1.2.3", "Café Nord", "Friendly games", MatchMode.DUO, "BattleRoyale", "");
            string log = Register(client, registry);
            Assert.Contains("Connected to Browser Register Server", log);
            Assert.DoesNotContain("BAD WORDS", log);
            BrowserRegistry.Entry entry = Assert.Single(registry.Entries);
            Assert.Equal(("127.0.0.1", (ushort)17102, (byte)24, "Café Nord", "1.2.3", "Friendly games", (byte)MatchMode.DUO, "BattleRoyale", ""),
                (entry.Ip, entry.Port, entry.MaxPlayers, entry.Name, entry.Version, entry.Description, (byte)entry.Mode, entry.GameMode, entry.Password));

            ServerListResult list = null;
            CommunityBackendAPI.GetServerList(new BackendGetServerLIstVersionRequest { Version = "1.2.3" }, result => list = result, null);
            // The list request completes through the frame loop, so the list stays null until
            // frames run.
            for (int i = 0; i < 400 && list == null; i++)
            {
                EngineHost.RunFrame();
                Thread.Sleep(5);
            }
            CommunityServerInfo info = Assert.Single(list.servers);
            // The mode is listed by name. An empty password is not passworded.
            Assert.Equal(("Café Nord", 24, "DUO", "BattleRoyale", false), (info.serverName, info.maxPlayers, info.squadMode, info.gamemode, info.passworded));
        }
        finally
        {
            backend.Stop();
            registry.Stop();
        }
    }

    [Fact]
    public void ANameWithABadWordIsRefusedAndTheClientReportsIt()
    {
        EngineHost.Reset();
        Library.Initialize();
        // This test uses the registry alone. A refused name never gets an entry.
        BrowserRegistry registry = new BrowserRegistry(Loopback.RegistryPort, TextWriter.Null);
        registry.Start();
        try
        {
            ServerBrowserRegisterClient client = new ServerBrowserRegisterClient(8, "1.2.3", "Loser Lounge", "", MatchMode.SOLO, "BattleRoyale", "secret");
            string log = Register(client, registry);
            Assert.Contains("Disconnected to Browser Register Server", log);
            Assert.Contains("FAILED TO REGISTER SERVER. BAD WORDS DETECTED", log);
            Assert.Empty(registry.Entries);
        }
        finally
        {
            registry.Stop();
        }
    }
}
