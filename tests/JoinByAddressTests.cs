using System;
using System.IO;
using ENet;
using Landfall.Network;
using StandInServers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu's connect panel as the program builds it, against the stand-in game server on loopback.
public class JoinByAddressTests
{
    // The main menu, loaded, with the user signed in to PlayFab and Epic; returns its connect panel.
    private static EnetServerConnectorUI OpenMenu(GameServer server)
    {
        // The engine is reset and ENet initialised before any host is created. The server may be
        // null when a test serves itself.
        EngineHost.Reset();
        Library.Initialize();
        server?.Start();
        Loopback.OpenMenu(() => server?.Poll(), () => UnityEngine.Object.FindObjectOfType<EnetServerConnectorUI>() != null);
        return UnityEngine.Object.FindObjectOfType<EnetServerConnectorUI>();
    }

    private static void Join(EnetServerConnectorUI ui, string address)
    {
        ((TMP_InputField)SceneBuilder.Get(ui, "m_IPInput")).text = address;
        ((Button)SceneBuilder.Get(ui, "m_JoinButon")).OnPointerClick(new PointerEventData());
    }

    [Fact]
    public void JoiningByAddressLoadsTheMatchAndALostConnectionReturnsToTheMenu()
    {
        GameServer server = new GameServer(17471, 17472, TextWriter.Null);
        EnetServerConnectorUI ui = OpenMenu(server);
        // Another peer holds index 0, so the index the client keeps is the one the server gave.
        Host other = new Host();
        other.Create();
        Address address = new Address();
        address.SetHost("127.0.0.1");
        address.Port = 17471;
        other.Connect(address);
        Assert.True(Loopback.RunUntil(() => { other.Service(0, out _); return server.Players.Count == 1; }, server.Poll));

        Join(ui, "127.0.0.1:17471");
        Assert.True(Loopback.RunUntil(() => PhotonServerHandler.instance != null && PhotonServerHandler.instance.LocalPlayer != null, server.Poll));
        Assert.Equal("BattleRoyale", SceneManager.GetActiveScene().name);
        Assert.Equal(1, ServerConnector.Instance.GetPlayerIndex());
        Assert.True(server.Players.Find(p => p.Index == 1).InGame);
        Assert.True(Player.localPlayer != null);
        Assert.StartsWith("(LOCAL)1", PhotonServerHandler.instance.LocalPlayer.PlayerObject.name);

        server.Stop();
        other.Dispose();
        // The wait's own result goes unchecked. One more frame settles the scene, and the
        // assertions below decide.
        Loopback.RunUntil(() => SceneManager.GetActiveScene().name == MainMenuScene.Name, null, 300);
        EngineHost.RunFrame();
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
        Assert.True(PhotonServerHandler.instance == null);
        Assert.True(UnityEngine.Object.FindObjectOfType<EnetServerConnectorUI>() != null);
    }

    [Fact]
    public void AnInvalidAddressIsRefusedAndARefusedRoomInitReturnsToTheMenu()
    {
        EnetServerConnectorUI ui = OpenMenu(null);
        // A server that turns every room init down: a squad that does not fit.
        Host server = GameServer.Listen(17473);
        bool connected = false;
        Func<bool> serve = () =>
        {
            while (server.Service(0, out ENet.Event e) > 0)
            {
                connected |= e.Type == ENet.EventType.Connect;
                // Only non-empty packets get a refusal. Each received packet is disposed of before
                // the answer.
                if (e.Type == ENet.EventType.Receive && e.Packet.Length > 0)
                {
                    e.Packet.Dispose();
                    Packet refusal = default;
                    refusal.Create(new byte[] { (byte)EventCode.RoomInitRequestResponse, (byte)ServerResponse.SquadDontFit, 3, 4, 0 }, PacketFlags.Reliable);
                    e.Peer.Send(0, ref refusal);
                }
            }
            // Flush sends the refusal now rather than at the next service.
            server.Flush();
            // Unity's == turns true once the panel is destroyed, which happens when the menu
            // reloads.
            return ui == null;
        };
        try
        {
            // stderr is captured to catch the validation message and restored in finally so later
            // tests write to it again.
            TextWriter stderr = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                // The octet 300 is above 255, so the address is refused before any connection. The
                // wait then runs out its 30.
                Join(ui, "127.0.0.300:17473");
                Loopback.RunUntil(serve, null, 30);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.Contains("Enter Valid IP!", log.ToString());
            Assert.False(connected);

            Join(ui, "127.0.0.1:17473");
            // The refusal sends the client back to the menu, which destroys the old panel and ends
            // the wait.
            Assert.True(Loopback.RunUntil(serve, null));
            Assert.True(connected);
            EngineHost.RunFrame();
            Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
            Assert.True(UnityEngine.Object.FindObjectOfType<EnetServerConnectorUI>() != null);
            Assert.True(PhotonServerHandler.instance == null);
        }
        finally
        {
            server.Dispose();
        }
    }
}
