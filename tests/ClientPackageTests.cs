using System;
using System.IO;
using System.Threading;
using ENet;
using Landfall.Network;
using StandInServers;
using UnityEngine;
using Xunit;

public class ClientPackageTests
{
    // Has the stand-in game server send a typed event once the client is connected, and builds the
    // ClientPackage from the ENet event the client receives, as EnetClientNetworker does.
    private static ClientPackage Receive(GameServer server, Host client, string command)
    {
        // Sends once: Execute is tried only after the server has a player, and a reply starting
        // with "sent" stops any further send from this call.
        bool sent = false;
        // 400 rounds with a 5 ms sleep give roughly two seconds before the TimeoutException.
        for (int i = 0; i < 400; i++)
        {
            server.Poll();
            if (!sent && server.Players.Count > 0)
                sent = server.Execute(command).StartsWith("sent");
            // A zero timeout returns at once; events other than Receive, such as the connect, are
            // passed over.
            while (client.Service(0, out Event netEvent) > 0)
            {
                if (netEvent.Type == ENet.EventType.Receive)
                {
                    ClientPackage package = new ClientPackage(netEvent);
                    // The package is built before the packet is disposed.
                    netEvent.Packet.Dispose();
                    return package;
                }
            }
            Thread.Sleep(5);
        }
        throw new TimeoutException(command);
    }

    [Fact]
    public void AServerPacketSplitsIntoItsEventCodeAndPayload()
    {
        EngineHost.Reset();
        Library.Initialize();
        GameServer server = new GameServer(17110, 17111, TextWriter.Null);
        server.Start();
        Host client = new Host();
        try
        {
            client.Create();
            Address address = new Address();
            address.SetHost("127.0.0.1");
            address.Port = 17110;
            client.Connect(address);

            ClientPackage chat = Receive(server, client, "send all ChatMessage byte:3 string:hi");
            Assert.Equal(EventCode.ChatMessage, chat.Code);
            // The event code byte is split off: 3 is the byte field, 4 is the UTF-16 byte length
            // of "hi", then 'h', 0, 'i', 0 in little-endian order.
            Assert.Equal(new byte[] { 3, 4, (byte)'h', 0, (byte)'i', 0 }, chat.Buffer);

            // A packet of the code alone gives an empty payload.
            ClientPackage bare = Receive(server, client, "send all GameStateChanged");
            Assert.Equal(EventCode.GameStateChanged, bare.Code);
            Assert.Empty(bare.Buffer);
        }
        finally
        {
            client.Dispose();
            server.Stop();
        }
    }
}
