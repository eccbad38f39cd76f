/*
 * Shows PlayFab leaderboards for one of five stats, in three views (top, around the player,
 * friends) and two periods. Each fetched list is cached by type, view and period. OnEnable shows
 * kills and then prefetches every combination not yet cached. The public ShowLeaderboard overloads
 * change one of the three selections and fall through to the cache-or-fetch overload. The private
 * overload rebuilds the cell list.
 */
using System;
using System.Collections.Generic;
using Landfall.Network;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;

namespace Landfall.TABG.UI
{
    public class LeaderboardUI : MonoBehaviour
    {
        public enum LeaderboardType { Kills, Wins, Deaths, Losses, Level }
        public enum LeaderboardVision { Top, Adjecent, Friends }
        public enum LeaderboardLength { Alltime, Monthly }

        private List<GameObject> spawnedObjects = new List<GameObject>();

        /// <summary>
        /// A null entry means that board hasn't been fetched yet. A failed fetch leaves it null, so
        /// the next show retries.
        /// </summary>
        private ThreeKeyDictionary<LeaderboardType, LeaderboardVision, LeaderboardLength, List<PlayerLeaderboardEntry>> leaderboards = new ThreeKeyDictionary<LeaderboardType, LeaderboardVision, LeaderboardLength, List<PlayerLeaderboardEntry>>();

        public GameObject levelButton;
        public TextMeshProUGUI leaderboardHeaderText;
        public GameObject cellPrefab;
        public Transform contentParent;

        /// <summary>
        /// The current selection. The one-argument ShowLeaderboard overloads change one part and
        /// keep the other two.
        /// </summary>
        private LeaderboardVision vision;
        private LeaderboardType leaderboardType;
        private LeaderboardLength leaderboardLength;

        private void OnEnable()
        {
            ShowLeaderboard(LeaderboardType.Kills, LeaderboardVision.Top, LeaderboardLength.Alltime);

            // Casting the loop index to each enum assumes the enum values run 0..n-1 with no gaps.
            // That gives 5×3×2 = 30 combinations, of which 27 are requested because the three
            // monthly Level boards are skipped.
            for (int i = 0; i < Enum.GetNames(typeof(LeaderboardType)).Length; i++)
            {
                for (int j = 0; j < Enum.GetNames(typeof(LeaderboardVision)).Length; j++)
                {
                    for (int k = 0; k < Enum.GetNames(typeof(LeaderboardLength)).Length; k++)
                    {
                        LeaderboardType type = (LeaderboardType)i;
                        LeaderboardVision vis = (LeaderboardVision)j;
                        LeaderboardLength len = (LeaderboardLength)k;

                        if (type == LeaderboardType.Level && len == LeaderboardLength.Monthly)
                            continue;

                        if (leaderboards[type, vis, len] == null)
                        {
                            // Passing null for onDone only fills the cache. These fetches never
                            // redraw the screen.
                            GetLeaderboard(type, vis, len, null);
                        }
                    }
                }
            }
        }

        public void SetLeaderboardVision(int newVision)
        {
            // The int comes from the UI and is cast straight to the enum, so it must be 0 (Top), 1
            // (Adjecent) or 2 (Friends).
            vision = (LeaderboardVision)newVision;
            ShowLeaderboard(leaderboardType, vision, leaderboardLength);
        }

        public void ShowLeaderboard(int statType)
        {
            ShowLeaderboard((LeaderboardType)statType, vision, leaderboardLength);
        }

        public void ShowLeaderboard(bool monthly)
        {
            ShowLeaderboard(leaderboardType, vision, monthly ? LeaderboardLength.Monthly : LeaderboardLength.Alltime);

            // The Level button is hidden in monthly mode because a monthly Level request is turned
            // into Kills.
            levelButton.SetActive(!monthly);
        }

        public void ShowLeaderboard(LeaderboardType statType, LeaderboardVision vision, LeaderboardLength length)
        {
            // There is no monthly Level board. This check swaps it for Kills, matching the
            // OnEnable loop that skips it.
            if (statType == LeaderboardType.Level && length == LeaderboardLength.Monthly)
                statType = LeaderboardType.Kills;

            if (leaderboards[statType, vision, length] == null)
            {
                // On a cache miss the screen redraws only after the fetch succeeds, and only if no
                // other board was picked meanwhile; on error nothing is drawn and the old cells stay.
                leaderboardType = statType;
                this.vision = vision;
                leaderboardLength = length;
                // The lambda captures the requested selection and compares it with the fields when
                // the reply arrives, so a stale reply still fills the cache but doesn't redraw.
                GetLeaderboard(statType, vision, length, new Action(delegate
                {
                    if (leaderboardType == statType && this.vision == vision && leaderboardLength == length)
                        ShowLeaderboard(statType, vision, length, leaderboards[statType, vision, length]);
                }));
                return;
            }
            ShowLeaderboard(statType, vision, length, leaderboards[statType, vision, length]);
        }
        public void GetLeaderboard(LeaderboardType statType, LeaderboardVision vision, LeaderboardLength length, Action onDone)
        {
            // The statistic name comes from GetStatisticName. Top and Friends ask for up to 100
            // rows and the around-player view for 24. Linked accounts are requested so each row's
            // Steam name can be read. Errors are only logged.
            switch (vision)
            {
                case LeaderboardVision.Top:
                    PlayFabClientAPI.GetLeaderboard(
                        new GetLeaderboardRequest { StatisticName = GetStatisticName(statType, length), MaxResultsCount = 100, ProfileConstraints = new PlayerProfileViewConstraints { ShowLinkedAccounts = true } },
                        delegate (GetLeaderboardResult result) { ProcessResult(result.Leaderboard); },
                        delegate (PlayFabError error) { LandLog.LogError("Error getting leaderboard " + error.ErrorMessage); }
                        );
                    break;
                case LeaderboardVision.Adjecent:
                    PlayFabClientAPI.GetLeaderboardAroundPlayer(
                        new GetLeaderboardAroundPlayerRequest { StatisticName = GetStatisticName(statType, length), MaxResultsCount = 24, ProfileConstraints = new PlayerProfileViewConstraints { ShowLinkedAccounts = true } },
                        delegate (GetLeaderboardAroundPlayerResult result) { ProcessResult(result.Leaderboard); },
                        delegate (PlayFabError error) { LandLog.LogError("Error getting leaderboard " + error.ErrorMessage); }
                        );
                    break;
                case LeaderboardVision.Friends:
                    PlayFabClientAPI.GetFriendLeaderboard(
                        new GetFriendLeaderboardRequest { StatisticName = GetStatisticName(statType, length), MaxResultsCount = 100, ProfileConstraints = new PlayerProfileViewConstraints { ShowLinkedAccounts = true } },
                        delegate (GetLeaderboardResult result) { ProcessResult(result.Leaderboard); },
                        delegate (PlayFabError error) { LandLog.LogError("Error getting leaderboard " + error.ErrorMessage); }
                        );
                    break;
                default:
                    break;
            }

            // Stores the list even when it is empty, then runs the optional callback. It is shared
            // by all three request kinds.
            void ProcessResult(List<PlayerLeaderboardEntry> players)
            {
                leaderboards[statType, vision, length] = players;
                if (onDone != null)
                    onDone();
            }
        }

        private void ShowLeaderboard(LeaderboardType statType, LeaderboardVision vision, LeaderboardLength length, List<PlayerLeaderboardEntry> players)
        {
            // The selection fields are set here as well, so a cache hit keeps them in step with
            // what is drawn.
            leaderboardType = statType;
            this.vision = vision;
            leaderboardLength = length;

            leaderboardHeaderText.text = statType.ToString();

            //Destroy current cells
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                Destroy(spawnedObjects[i]);
            }
            spawnedObjects.Clear();

            for (int i = 0; i < players.Count; i++)
            {
                // The displayed name is the Steam username from the row's linked accounts.
                LinkedPlatformAccountModel linkedPlatformAccountModel = players[i].Profile.LinkedAccounts.Find((LinkedPlatformAccountModel p) => p.Platform == LoginIdentityProvider.Steam);
                string name = linkedPlatformAccountModel.Username;
                // PlayFab positions start at 0, so position 0 is shown as rank 1.
                int rank = players[i].Position + 1;
                GameObject cell = Instantiate(cellPrefab, contentParent);
                cell.SetActive(true);
                // The row is highlighted when its PlayFab ID matches the connected player's ID.
                cell.GetComponent<LeaderboardUICell>().Configure(name, players[i].StatValue, rank, players[i].PlayFabId == PhotonServerConnector.PlayFabID);
                spawnedObjects.Add(cell);
            }
        }

        private string GetStatisticName(LeaderboardType type, LeaderboardLength length)
        {
            // Builds the statistic name. A monthly board appends "Monthly"; for example, Wins +
            // Monthly gives "PlayerMatchWinsMonthly". Any value not matched in the switch yields
            // just "" or "Monthly".
            string statName = "";
            switch (type)
            {
                case LeaderboardType.Kills:
                    statName = "PlayerKills";
                    break;
                case LeaderboardType.Deaths:
                    statName = "PlayerDeaths";
                    break;
                case LeaderboardType.Losses:
                    statName = "PlayerMatchLosses";
                    break;
                case LeaderboardType.Wins:
                    statName = "PlayerMatchWins";
                    break;
                case LeaderboardType.Level:
                    statName = "PlayerLevel";
                    break;
                default:
                    break;
            }
            if(length == LeaderboardLength.Monthly)
            {
                statName += "Monthly";
            }
            return statName;
        }
    }
}
