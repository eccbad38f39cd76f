/*
 * Serializable record of one community server listing: name, player counts, description, modes and
 * a password flag.
 */
using System;

namespace Landfall.Network
{
	[Serializable]
	public class CommunityServerInfo
	{
		public string id;

		public string serverName;

		public int playersOnServer;

		public int maxPlayers;

		public bool acceptingPlayers;

		public string serverDescription;

		public string squadMode;

		public string gamemode;

		public bool passworded;
	}
}
