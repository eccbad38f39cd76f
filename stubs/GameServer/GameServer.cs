// Stand-in for the game's dedicated game server: ENet on one port, and relay clients on a second port
// whose ENet packets carry Unity Transport's framing (a little-endian ushort length, then the message).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ENet;
using Landfall.Network;

namespace StandInServers
{
    public class GameServer
    {
        public class Player
        {
            public Peer Peer;
            public bool Relay;
            public byte Index;
            public byte GroupIndex;
            public ulong LoginKey;
            public string Name = string.Empty;
            public int[] Gear = new int[0];
            public int Colour;
            public bool Accepted;
            public bool InGame;
        }

        public const int MaxPeers = 64;
        public const string HelpText =
            "send <all|N> <EventName|number> [type:value ...]  send a server event to every client or to player N\n" +
            "list                                               the connected players\n" +
            "register <name> [SOLO|SQUAD|DUO] [password]        list this server in the server browser\n" +
            "help                                               this text\n" +
            Fields.Help + "\n" +
            "  e.g. send all ChatMessage byte:0 string:hello";

        private readonly ushort m_relayPort;
        private readonly TextWriter m_log;
        private readonly Dictionary<IntPtr, Player> m_players = new Dictionary<IntPtr, Player>();
        private Host m_host;
        private Host m_relayHost;

        public GameServer(ushort port, ushort relayPort, TextWriter log, GameMode mode = GameMode.BattleRoyale)
        {
            Port = port;
            m_relayPort = relayPort;
            Mode = mode;
            m_log = log;
        }

        public ushort Port { get; }
        public GameMode Mode { get; }
        // Players in game; read by the community backend from its own threads.
        public int PlayerCount { get; private set; }
        public List<Player> Players => m_players.Values.OrderBy(p => p.Index).ToList();

        public void Start()
        {
            m_host = Listen(Port);
            m_relayHost = Listen(m_relayPort);
            m_log.WriteLine($"game server: ENet on 127.0.0.1:{Port}, relay clients on 127.0.0.1:{m_relayPort}, game mode {Mode}");
        }

        public static Host Listen(ushort port)
        {
            Address address = new Address();
            address.SetHost("127.0.0.1");
            address.Port = port;
            Host host = new Host();
            host.Create(address, MaxPeers);
            return host;
        }

        public void Poll()
        {
            Service(m_host, false);
            Service(m_relayHost, true);
        }

        public void Stop()
        {
            foreach (Player player in m_players.Values)
                player.Peer.Disconnect(0);
            m_players.Clear();
            foreach (Host host in new[] { m_host, m_relayHost })
            {
                host?.Flush();
                host?.Dispose();
            }
        }

        // Hands each event waiting on the host to handle, with a received packet's bytes (null for other
        // events), then sends what was queued.
        public static void Drain(Host host, Action<Event, byte[]> handle)
        {
            while (host.CheckEvents(out Event netEvent) > 0 || host.Service(0, out netEvent) > 0)
            {
                byte[] data = null;
                if (netEvent.Type == EventType.Receive)
                {
                    data = new byte[netEvent.Packet.Length];
                    netEvent.Packet.CopyTo(data);
                    netEvent.Packet.Dispose();
                }
                handle(netEvent, data);
            }
            host.Flush();
        }

        private void Service(Host host, bool relay)
        {
            Drain(host, (netEvent, data) =>
            {
                IntPtr key = netEvent.Peer.NativeData;
                switch (netEvent.Type)
                {
                    case EventType.Connect:
                        Player player = new Player { Peer = netEvent.Peer, Relay = relay, Index = Free(m_players.Values.Select(p => p.Index)) };
                        m_players[key] = player;
                        m_log.WriteLine($"player {player.Index} connected from {player.Peer.IP}:{player.Peer.Port}{(relay ? " (relay)" : "")}");
                        break;
                    case EventType.Disconnect:
                    case EventType.Timeout:
                        if (m_players.Remove(key, out Player gone))
                            Leave(gone);
                        break;
                    case EventType.Receive:
                        try
                        {
                            if (relay)
                                data = data.AsSpan(2, BinaryPrimitives.ReadUInt16LittleEndian(data)).ToArray();
                            Handle(m_players[key], data);
                        }
                        catch (Exception e)
                        {
                            m_log.WriteLine("bad request: " + e.Message);
                        }
                        break;
                }
            });
        }

        private void Leave(Player player)
        {
            m_log.WriteLine($"player {player.Index} left");
            if (!player.InGame)
                return;
            PlayerCount--;
            foreach (Player other in m_players.Values.Where(p => p.InGame))
                Send(other, EventCode.PlayerLeft, new byte[] { player.Index, 1 });
        }

        private void Handle(Player player, byte[] data)
        {
            EventCode code = (EventCode)data[0];
            byte[] payload = data.AsSpan(1).ToArray();
            m_log.WriteLine($"<- player {player.Index}: {code} ({payload.Length} bytes) {Hex(payload)}");
            string fields = Requests.Describe(code, payload);
            if (!string.IsNullOrEmpty(fields))
                m_log.WriteLine("   " + fields);
            switch (code)
            {
                case EventCode.RoomInit:
                    HandleRoomInit(player, payload);
                    break;
                case EventCode.RequestWorldState:
                    HandleRequestWorldState(player);
                    break;
                case EventCode.TABGPing:
                    Send(player, EventCode.PingRecieved, payload);
                    break;
            }
        }

        // Reads ServerConnector.SendInitRequest's layout and answers as HandlePlayerRoomInit reads.
        private void HandleRoomInit(Player player, byte[] payload)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(payload)))
            {
                player.Name = reader.ReadString();
                string graveStone = reader.ReadString();
                player.LoginKey = reader.ReadUInt64();
                bool squadHost = reader.ReadBoolean();
                byte squadMembers = reader.ReadByte();
                player.Gear = new int[reader.ReadInt32()];
                for (int i = 0; i < player.Gear.Length; i++)
                    player.Gear[i] = reader.ReadInt32();
                reader.ReadString(); // Steam ticket
                reader.ReadBoolean();
                string playFabId = reader.ReadString();
                reader.ReadBytes(reader.ReadInt32()); // Epic id token
                reader.ReadBytes(reader.ReadInt32()); // Epic product user id
                player.Colour = reader.ReadInt32();
                bool fillUpSquad = reader.ReadBoolean();
                string lobbyId = reader.ReadString();
                m_log.WriteLine($"   name '{player.Name}', grave stone '{graveStone}', PlayFab {playFabId}, login key {player.LoginKey}, squad host {squadHost}, squad {squadMembers}, gear [{string.Join(",", player.Gear)}], colour {player.Colour}, fill up {fillUpSquad}, lobby '{lobbyId}'");
            }
            // Squad mates share the lobby's login key, and so a group.
            Player mate = player.LoginKey == 0 ? null : m_players.Values.FirstOrDefault(p => p != player && p.Accepted && p.LoginKey == player.LoginKey);
            player.GroupIndex = mate != null ? mate.GroupIndex : Free(m_players.Values.Where(p => p.Accepted).Select(p => p.GroupIndex));
            player.Accepted = true;
            Send(player, EventCode.RoomInitRequestResponse, Write(w =>
            {
                w.Write((byte)ServerResponse.Accepted);
                w.Write((byte)Mode);
                w.Write((byte)0);
                w.Write(player.Index);
                w.Write(player.GroupIndex);
                w.Write(string.Empty);
            }));
        }

        // Answers with Login in the layout PhotonServerHandler.HandlePlayerJoin reads for the local
        // player (the world with the players in game), and tells the others of the newcomer.
        private void HandleRequestWorldState(Player player)
        {
            if (!player.Accepted || player.InGame)
                return;
            player.InGame = true;
            PlayerCount++;
            List<Player> inGame = Players.Where(p => p.InGame).ToList();
            Send(player, EventCode.Login, Write(w =>
            {
                WriteHead(w, player);
                w.Write(false); // dev
                w.Write(0f); w.Write(0f); w.Write(0f); // position
                w.Write(0f); // rotation
                w.Write(false); // dead
                w.Write(false); // downed
                w.Write(100f); // health
                w.Write(false); // in a car
                if (Mode == GameMode.Deception)
                    w.Write(player.Colour);
                w.Write((byte)inGame.Count);
                foreach (Player p in inGame)
                {
                    WriteHead(w, p);
                    w.Write(0); // loot id
                    WriteTail(w, p);
                }
                w.Write(0); // weapons
                w.Write(0); // cars
                w.Write(0f); // time of day
                w.Write(0f); // wait before the first ring
                w.Write(0f); // ring total time
                w.Write((byte)0); // ring states
                w.Write(1); // lives
                w.Write((ushort)0); // kills to win
                w.Write((byte)GameState.WaitingForPlayers);
            }));
            byte[] joined = Write(w =>
            {
                WriteHead(w, player);
                WriteTail(w, player);
            });
            foreach (Player other in inGame.Where(p => p != player))
                Send(other, EventCode.Login, joined);
        }

        private static void WriteHead(BinaryWriter w, Player p)
        {
            w.Write(p.Index);
            w.Write(p.GroupIndex);
            Fields.WriteWithIntLength(w, Encoding.UTF8.GetBytes(p.Name));
        }

        private static void WriteTail(BinaryWriter w, Player p)
        {
            w.Write(p.Gear.Length);
            foreach (int gear in p.Gear)
                w.Write(gear);
            w.Write(false); // sky
            w.Write(p.Colour);
        }

        public string Execute(string line)
        {
            List<string> parts = Fields.Split(line);
            switch (parts.Count == 0 ? "" : parts[0].ToLowerInvariant())
            {
                case "": return "";
                case "send": return SendCommand(parts);
                case "list": return m_players.Count == 0 ? "no players" : string.Join("\n", Players.Select(p =>
                    $"player {p.Index} group {p.GroupIndex} '{p.Name}' {p.Peer.IP}:{p.Peer.Port}{(p.Relay ? " relay" : "")}{(p.InGame ? " in game" : p.Accepted ? " joined" : "")}"));
                case "help": return HelpText;
                default: return "unknown command; type help";
            }
        }

        private string SendCommand(List<string> parts)
        {
            if (parts.Count < 3)
                return "usage: send <all|N> <EventName|number> [type:value ...]";
            if (!Enum.TryParse(parts[2], true, out EventCode code))
                return "unknown event: " + parts[2];
            List<Player> targets = parts[1] == "all" ? Players : Players.Where(p => p.Index.ToString() == parts[1]).ToList();
            if (targets.Count == 0)
                return "no such player: " + parts[1];
            byte[] payload;
            try
            {
                payload = Fields.Build(parts.Skip(3));
            }
            catch (Exception e)
            {
                return "bad field: " + e.Message;
            }
            foreach (Player player in targets)
                Send(player, code, payload);
            m_host.Flush();
            m_relayHost.Flush();
            return $"sent {code} ({payload.Length} bytes) to {targets.Count} client(s)";
        }

        private void Send(Player player, EventCode code, byte[] payload)
        {
            int offset = player.Relay ? 2 : 0;
            byte[] data = new byte[offset + 1 + payload.Length];
            if (player.Relay)
                BinaryPrimitives.WriteUInt16LittleEndian(data, (ushort)(1 + payload.Length));
            data[offset] = (byte)code;
            payload.CopyTo(data, offset + 1);
            Packet packet = default;
            packet.Create(data, PacketFlags.Reliable);
            player.Peer.Send(0, ref packet);
            m_log.WriteLine($"-> player {player.Index}: {code} ({payload.Length} bytes) {Hex(payload)}");
        }

        private static byte Free(IEnumerable<byte> used)
        {
            HashSet<byte> taken = new HashSet<byte>(used);
            byte index = 0;
            while (taken.Contains(index))
                index++;
            return index;
        }

        private static byte[] Write(Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
                write(writer);
            return stream.ToArray();
        }

        public static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace('-', ' ');
        }
    }
}
