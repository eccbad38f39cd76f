/*
 * Tracks teams by byte index, each index at most once, along with the kill target and the lives
 * each team starts with. GetTopTeams ranks the teams by kills for a scoreboard and finds the local
 * team's place.
 */
using System.Collections.Generic;
using System.Linq;
using Landfall.Network;

namespace Landfall.Network
{
	public class TeamStandings
	{
		private List<TeamWrapper> teams;

		public int NumberOfLives { get; private set; }
		public ushort KillsToWin { get; private set; }

		public TeamStandings()
		{
			teams = new List<TeamWrapper>();
		}

		public void InitKillsToWin(ushort kills)
        {
			KillsToWin = kills;
		}

        /// <summary>
        /// Applies only to teams already added; a team added later keeps LivesLeft at 0 unless
        /// SetLives is called on it.
        /// </summary>
        public void InitLives(int lives)
        {
			NumberOfLives = lives;
			int count = teams.Count;
			for (int i = 0; i < count; i++)
            {
				teams[i].SetLives(NumberOfLives);
            }
        }

		/// <summary>
		/// A duplicate index returns the existing team instead of adding a second one.
		/// </summary>
		public TeamWrapper AddTeam(byte teamIndex)
		{
			TeamWrapper teamRef = GetTeamWithIndex(teamIndex);
			if (teamRef != null)
			{
				return teamRef;
			}

			teamRef = new TeamWrapper(teamIndex);
			teams.Add(teamRef);
			return teamRef;
		}

		public void RemoveTeam(byte teamIndex)
		{
			TeamWrapper teamRef = GetTeamWithIndex(teamIndex);
			if (teamRef != null)
			{
				teams.Remove(teamRef);
			}
		}

		public TeamWrapper GetTeamWithIndex(byte index)
		{
			// Returns null when no team has this index.
			return teams.Find((TeamWrapper t) => t.TeamIndex == index);
		}

		public int GetNumberOfTeams()
        {
			return teams.Count;
        }

		/// <summary>
		/// localTeamRank is a 1-based rank by kills; if the local team is absent it equals the team
		/// count. Ties keep list order because OrderByDescending is stable.
		/// </summary>
		public List<TeamWrapper> GetTopTeams(int nrOfTopTeams, int localTeamIndex, out int localTeamRank)
		{
			// Arrange the teams in Kill order
			List<TeamWrapper> orderedTeams = teams.OrderByDescending((TeamWrapper t) => t.Kills).ToList();

			int orderedTeamCount = orderedTeams.Count;
			// E.g. kills A=5, B=9, C=5 with C local: the order is B, A, C, so the rank is 3.
			localTeamRank = orderedTeams.Count;
			for (int i = 0; i < orderedTeamCount; i++)
			{
				if (orderedTeams[i].TeamIndex == localTeamIndex)
				{
					localTeamRank = i + 1;
					break;
				}
			}

			List<TeamWrapper> topTeams = new List<TeamWrapper>();
			int nrOfTeamsToCollect = nrOfTopTeams;
			// Asking for more teams than exist returns all of them; zero or a negative count
			// returns an empty list.
			if (nrOfTeamsToCollect >= orderedTeamCount)
			{
				nrOfTeamsToCollect = orderedTeamCount;
			}
			for (int j = 0; j < nrOfTeamsToCollect; j++)
			{
				topTeams.Add(orderedTeams[j]);
			}
			return topTeams;
		}
	}
}
