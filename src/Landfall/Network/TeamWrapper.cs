/*
 * Holds one team's players, kills and lives, and a name rebuilt from player names whenever
 * membership changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Landfall.Network
{
	public class TeamWrapper
	{
		public List<TABGPlayerClient> PlayersInTeam { get; private set; }

		public byte TeamIndex { get; private set; }
		public int Kills { get; private set; }
		public int LivesLeft { get; private set; }
		public string TeamName { get; private set; }

		public TeamWrapper(byte index)
		{
			TeamIndex = index;
			PlayersInTeam = new List<TABGPlayerClient>();
		}

		public void AddPlayerToTeam(TABGPlayerClient client)
		{
			PlayersInTeam.Add(client);
			UpdateTeamName();
		}

		public void RemovePlayerFromTeam(TABGPlayerClient client)
		{
			if (PlayersInTeam.Contains(client))
			{
				PlayersInTeam.Remove(client);
			}
			UpdateTeamName();
		}

		public void SetLives(int lives)
        {
			LivesLeft = lives;
        }

		public void AddKill()
		{
			Kills++;
		}

		public void AddDeath()
		{
			// int.MaxValue means unlimited lives and is never decremented; any other value keeps
			// dropping and can go below zero.
			if(LivesLeft == int.MaxValue)
            {
				return;
            }
			LivesLeft--;
		}

		/// <summary>
		/// Joins the first two characters of each player name, in sorted order, and a name shorter
		/// than two characters adds "AB"; e.g. "Kim" and "Al" give "AlKi".
		/// </summary>
		private void UpdateTeamName()
		{
			TeamName = string.Empty;
			List<string> nameList = PlayersInTeam.Select((TABGPlayerClient p) => p.PlayerName).ToList();
			nameList.Sort();
			foreach (string name in nameList)
			{
				if (name.Length < 2)
				{
					TeamName += "AB";
				}
				else
				{
					TeamName += name.Substring(0, 2);
				}
			}
		}
	}
}
