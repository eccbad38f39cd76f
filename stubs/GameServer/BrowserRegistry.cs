// Stand-in for the game's server-browser registry: takes ServerBrowserRegisterClient's package over ENet
// (port 24124) and keeps the registered servers for the community backend.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ENet;

namespace StandInServers
{
    public class BrowserRegistry
    {
        public class Entry
        {
            public string Id;
            public string Ip;
            public ushort Port;
            public byte MaxPlayers;
            public string Name;
            public string Version;
            public string Description;
            public MatchMode Mode;
            public string GameMode;
            public string Password;
        }

        // Disconnect data that tells the client its name was refused.
        public const uint BadWordsData = 128;
        public static readonly string[] BadWords = { "idiot", "moron", "stupid", "loser" };

        private readonly ushort m_port;
        private readonly TextWriter m_log;
        private readonly List<Entry> m_entries = new List<Entry>();
        private Host m_host;
        private int m_nextId = 1;

        public BrowserRegistry(ushort port, TextWriter log)
        {
            m_port = port;
            m_log = log;
        }

        // A copy, as the community backend reads it from its own threads.
        public List<Entry> Entries
        {
            get { lock (m_entries) return m_entries.ToList(); }
        }

        public void Start()
        {
            m_host = GameServer.Listen(m_port);
            m_log.WriteLine($"server-browser registry: ENet on 127.0.0.1:{m_port}");
        }

        public void Poll()
        {
            GameServer.Drain(m_host, (netEvent, data) =>
            {
                if (netEvent.Type != EventType.Receive)
                    return;
                try
                {
                    Register(netEvent.Peer, data);
                }
                catch (Exception e)
                {
                    m_log.WriteLine("registry: bad package: " + e.Message);
                }
            });
        }

        public void Stop()
        {
            m_host?.Dispose();
        }

        // Layout of ServerBrowserRegisterClient.RegisterPackage.
        private void Register(Peer peer, byte[] data)
        {
            Entry entry = new Entry { Ip = peer.IP };
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
            {
                reader.ReadByte(); // package type 1
                entry.Port = reader.ReadUInt16();
                entry.MaxPlayers = reader.ReadByte();
                entry.Name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                entry.Version = Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32()));
                entry.Description = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                entry.Mode = (MatchMode)reader.ReadByte();
                entry.GameMode = Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32()));
                entry.Password = Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadInt32()));
            }
            if (!Add(entry))
            {
                peer.Disconnect(BadWordsData);
            }
        }

        // Lists the server (one entry per address and port), unless its name has a bad word.
        public bool Add(Entry entry)
        {
            if (Regex.Split(entry.Name.ToLowerInvariant(), @"\P{L}+").Any(BadWords.Contains))
            {
                m_log.WriteLine($"registry: refused '{entry.Name}' from {entry.Ip}:{entry.Port} (bad words)");
                return false;
            }
            lock (m_entries)
            {
                Entry old = m_entries.Find(e => e.Ip == entry.Ip && e.Port == entry.Port);
                entry.Id = old != null ? old.Id : (m_nextId++).ToString();
                m_entries.Remove(old);
                m_entries.Add(entry);
            }
            m_log.WriteLine($"registry: server {entry.Id} '{entry.Name}' at {entry.Ip}:{entry.Port}, version {entry.Version}, {entry.Mode} {entry.GameMode}, max {entry.MaxPlayers}{(entry.Password.Length > 0 ? ", passworded" : "")}");
            return true;
        }
    }
}
