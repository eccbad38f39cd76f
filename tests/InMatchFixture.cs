using System;
using System.IO;
using System.Linq;
using System.Text;
using ENet;
using Landfall.Network;
using StandInServers;
using UnityEngine;
using Xunit;

// A match as the program plays it: the main menu signs in, the client joins the in-process stand-in
// game server on loopback, the server's world state builds the game scene, and the test then
// feeds server events through ServerConnector.OnEvent (or the server's console) and runs frames.
sealed class Match : IDisposable
{
    public readonly GameServer Server;
    public readonly StringWriter ServerLog = new StringWriter();

    // world, when given, is the world state the test sends in place of the server's answer.
    public Match(ushort port, GameMode mode = GameMode.BattleRoyale, Action<BinaryWriter> world = null)
    {
        EngineHost.Reset();
        Library.Initialize();
        Server = new GameServer(port, (ushort)(port + 1), TextWriter.Synchronized(ServerLog), mode);
        Server.Start();
        Loopback.OpenMenu(Server.Poll, () => ServerConnector.Instance != null, 1);
        ServerConnector.Instance.ConnectToServerIP("127.0.0.1", port);
        Assert.True(Until(() => Handler != null));
        if (world != null)
        {
            Send(EventCode.Login, world);
        }
        Assert.True(Until(() => Handler.LocalPlayer != null));
    }

    public PhotonServerHandler Handler => PhotonServerHandler.instance;

    public TABGPlayerClient Me => Handler.LocalPlayer;

    public TABGPlayerClient Find(byte index) => Handler.AllPlayers.FirstOrDefault(p => p.PlayerIndex == index);

    public bool Until(Func<bool> done, int frames = 600)
    {
        return Loopback.RunUntil(done, Server.Poll, frames, 1);
    }

    public void Frames(int count, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < count; i++)
        {
            Server.Poll();
            EngineHost.RunFrame(deltaTime);
        }
    }

    // A server event with its payload, as the client's networker hands it on.
    public void Send(EventCode code, Action<BinaryWriter> write)
    {
        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write((byte)code);
            write(writer);
        }
        ServerConnector.Instance.OnEvent(new ClientPackage(stream.ToArray()));
    }

    // A typed line on the stand-in server's console, and the frames until the client has it.
    public void Console(string line, Func<bool> received)
    {
        Assert.StartsWith("sent", Server.Execute(line));
        Assert.True(Until(received));
    }

    // The fields of the last request of that name the stand-in server printed, once it arrives.
    public string Request(string name)
    {
        int at = -1;
        string[] lines = null;
        Until(() => (at = Array.FindLastIndex(lines = ServerLog.ToString().Split('\n'), l => l.StartsWith("<- ") && l.Contains(": " + name + " ("))) >= 0 && at + 1 < lines.Length);
        Assert.True(at >= 0, name + " never came");
        return lines[at + 1].Trim();
    }

    // Another player joining, in the layout the server sends a newcomer to those already in.
    public TABGPlayerClient Join(byte index, byte group, string name)
    {
        Send(EventCode.Login, w =>
        {
            w.Write(index);
            w.Write(group);
            Fields.WriteWithIntLength(w, Encoding.UTF8.GetBytes(name));
            w.Write(1);
            w.Write(7);
            w.Write(false);
            w.Write(0);
        });
        return Find(index);
    }

    // A player (back) in the match with a body, as the server respawns one (or, with PlayerRespawnFromBoss,
    // brings one back from the boss fight).
    public void Spawn(byte index, Vector3 position, float health = 100f, byte curse = byte.MaxValue, EventCode code = EventCode.PlayerRespawn)
    {
        Send(code, w =>
        {
            w.Write((byte)1);
            w.Write(index);
            w.Write(index);
            w.Write(health);
            Vector(w, position);
            w.Write(0f);
            w.Write(curse);
        });
    }

    // The local player's world state: alone, waiting for players, with the ring's states (each
    // closing at speed 1 of a 10 second base time) and the cars.
    public static Action<BinaryWriter> World(float[] ringSizes, params Action<BinaryWriter>[] cars)
    {
        return w =>
        {
            w.Write((byte)0);
            w.Write((byte)0);
            Fields.WriteWithIntLength(w, Encoding.UTF8.GetBytes("Player"));
            w.Write(false);
            Vector(w, Vector3.zero);
            w.Write(0f);
            w.Write(false);
            w.Write(false);
            w.Write(100f);
            w.Write(false);
            w.Write((byte)0);
            w.Write(0);
            w.Write(cars.Length);
            foreach (Action<BinaryWriter> car in cars)
                car(w);
            w.Write(0f);
            w.Write(0f);
            w.Write(10f);
            w.Write((byte)ringSizes.Length);
            foreach (float size in ringSizes)
            {
                w.Write(size);
                w.Write(1f);
            }
            w.Write(1);
            w.Write((ushort)0);
            w.Write((byte)GameState.WaitingForPlayers);
        };
    }

    public static void Vector(BinaryWriter w, Vector3 v)
    {
        w.Write(v.x);
        w.Write(v.y);
        w.Write(v.z);
    }

    public void Dispose()
    {
        Server.Stop();
    }
}
