using Steamworks;
using UnityEngine;

namespace Landfall.Network
{
	public abstract class ClientNetworkerBase
	{
		// Store local player info, we overwrite them later when we get the RequestPlayerIndex and when the game starts
		// We also use this class to store reference to client lobby info for local player
		public ConnectorPlayer LocalPlayer;

		protected ServerConnector m_serverConnector;

		public ClientNetworkerBase(ServerConnector serverConnector)
		{
			this.LocalPlayer = new ConnectorPlayer();
			this.m_serverConnector = serverConnector;
		}

		public abstract void Disonnect();

		public abstract void Update();

		public abstract void SendMessageToServer(EventCode code, byte[] buffer, bool reliable);

		/// <summary>
		/// Name comes from Steam, so Steamworks must be initialised.
		/// </summary>
		public string GetPlayerName()
		{
			return SteamFriends.GetPersonaName();
		}

		public abstract string GetServerIdentifier();

		public abstract void Shutdown();


		public class ConnectorPlayer
		{
			/// <summary>
			/// GroupIndex is the team compared with the winning team at round and match end.
			/// </summary>
			public byte PlayerIndex;
			public byte GroupIndex;
		}
	}
}
