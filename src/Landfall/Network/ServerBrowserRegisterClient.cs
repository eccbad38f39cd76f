/*
 * Registers a game server with a server browser over ENet. After construction, AttemptRegister
 * opens a connection, and Update must then be called repeatedly to pump events: on connect it
 * sends one registration packet and asks to disconnect, on timeout it starts over, and on
 * disconnect it stops and releases the host. The packet carries the game server's own port, player
 * limit, name, version, description, match mode, gamemode and password.
 */
using ENet;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Windows;

namespace Landfall.Network
{
	public class ServerBrowserRegisterClient
    {
		private Host m_host;
		private Peer m_peer;
		private bool m_isRunning;

		private ushort m_myPort;
		private string m_serverName;
		private string m_serverDescription;
		private string m_version;

		private string m_ip;

		private MatchMode m_matchMode;

		private string m_gamemode;

		private string m_password;

		private byte m_maxPlayers;

		public ServerBrowserRegisterClient(byte maxPlayers, string version, string serverName, string serverDescription, MatchMode matchMode, string gamemode, string password)
		{
			m_maxPlayers = maxPlayers;
			m_version = version;
			m_serverName = serverName;
			m_serverDescription = serverDescription;
			m_matchMode = matchMode;
			m_gamemode = gamemode;
			m_password = password;
		}

		public void AttemptRegister(string ip, ushort myPort)
        {
			LandLog.Log("Attempting to connect to server browser");
			m_ip = ip;
			m_myPort = myPort;
			// A retry replaces the host of the attempt that timed out, so that one is released.
			m_host?.Dispose();
			m_host = new Host();
			Address address = new Address();
			address.SetHost(ip);
			// The browser listens on this fixed port; m_myPort is the game server's port, which
			// goes inside the packet.
			address.Port = 24124;
			m_host.Create();
			// Connect returns right away; the Connect event that triggers registration arrives
			// later in Update.
			m_peer = m_host.Connect(address);
			m_isRunning = true;
		}

		/// <summary>
		/// Needs m_peer from AttemptRegister; the packet goes reliably on channel 0.
		/// </summary>
		public void SendData(byte[] data)
        {
			ENet.Packet packet = default(ENet.Packet);
			packet.Create(data, ENet.PacketFlags.Reliable);
			m_peer.Send(0, ref packet);
		}

		public void Update()
        {
			ENet.Event netEvent = default;
			if (m_isRunning)
            {
                bool polled = false;
                // Already queued events are drained with CheckEvents first, and Service(0) then
                // does one non-blocking network pass; the polled flag limits this to one Service
                // call per Update, and any events left over wait for the next Update.
                while (!polled)
                {
                    if (m_host.CheckEvents(out netEvent) <= 0)
                    {
                        if (m_host.Service(0, out netEvent) <= 0)
                        {
                            break;
                        }
                        polled = true;
                    }
                    switch (netEvent.Type)
                    {
                        case ENet.EventType.None:
                            break;
                        case ENet.EventType.Connect:
                            LandLog.Log("Connected to Browser Register Server");
                            SendData(RegisterPackage());
                            // DisconnectLater lets queued outgoing packets leave first, so the
                            // registration is sent before the link closes.
                            m_peer.DisconnectLater(100);
                            break;
                        case ENet.EventType.Disconnect:
                            LandLog.Log("Disconnected to Browser Register Server");
                            // A disconnect data value of 128 is read as a rejection of the text
                            // content.
                            if (netEvent.Data == 128)
                            {
                                LandLog.LogError("FAILED TO REGISTER SERVER. BAD WORDS DETECTED");
                            }
                            // Registration is over; the host is released after this poll.
                            m_isRunning = false;
							break;
                        case ENet.EventType.Timeout:
                            LandLog.Log("Timedout from Browser Register Server");
                            // AttemptRegister releases the timed-out host and builds a new one, so
                            // the rest of this Update works on the new host.
                            AttemptRegister(m_ip, m_myPort);
							break;
                        case ENet.EventType.Receive:
                            LandLog.Log("Packet received from Browser Register Server - Channel ID: " + netEvent.ChannelID + ", Data length: " + netEvent.Packet.Length);
                            // Contents are ignored, but the packet must still be disposed to free
                            // its native memory.
                            netEvent.Packet.Dispose();
                            break;
                    }
                }
                m_host.Flush();
                // Once registration ends, later Updates do nothing until AttemptRegister is called
                // again.
                if (!m_isRunning)
                {
                    m_host.Dispose();
                }
            }
        }

		/// <summary>
		/// Layout: byte 1, port as a little-endian ushort, max players, then int32 length-prefixed
		/// name (UTF-8), version (ASCII) and description (UTF-8), a match mode byte, then gamemode
		/// and password (ASCII). E.g. a 2-byte name, 3-byte version, 4-byte gamemode and empty
		/// description and password give 34 bytes. Null strings make GetBytes throw.
		/// </summary>
		public byte[] RegisterPackage()
        {
			byte[] serverNameBytes = System.Text.Encoding.UTF8.GetBytes(m_serverName);
			byte[] versionBytes = System.Text.Encoding.ASCII.GetBytes(m_version);
			byte[] descriptionBytes = System.Text.Encoding.UTF8.GetBytes(m_serverDescription);
			byte[] gamemodeBytes = System.Text.Encoding.ASCII.GetBytes(m_gamemode);
			byte[] passwordBytes = System.Text.Encoding.ASCII.GetBytes(m_password);
			int size = 1 + 2 + 1 + 4 + serverNameBytes.Length + 4 + versionBytes.Length + 4 + descriptionBytes.Length + 1 + 4 + gamemodeBytes.Length + 4 + passwordBytes.Length;
			byte[] data = new byte[size];
			BinaryWriter writer = new BinaryWriter(new MemoryStream(data));
			writer.Write((byte)1);
			writer.Write(m_myPort);
			writer.Write(m_maxPlayers);
			
			writer.Write(serverNameBytes.Length); writer.Write(serverNameBytes);
			writer.Write(versionBytes.Length); writer.Write(versionBytes);
			writer.Write(descriptionBytes.Length); writer.Write(descriptionBytes);
			writer.Write((byte)m_matchMode);
			writer.Write(gamemodeBytes.Length); writer.Write(gamemodeBytes);
			writer.Write(passwordBytes.Length); writer.Write(passwordBytes);

			writer.Close();
			return data;
		}
	}
}
