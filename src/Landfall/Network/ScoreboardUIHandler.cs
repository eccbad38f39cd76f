/*
 * Shows the team scoreboard while Q is held, or for a set time when the server handler asks, and
 * rebuilds it whenever team scores change. Each show runs PopulateTeams as a coroutine. It fills a
 * pooled list of team boxes in standings order and colours the local player's team. It then waits
 * a frame to rebuild the layout and destroys boxes left over from a longer earlier list. While a
 * timed display runs, m_ShallStayOpen blocks the Q handling, so a key release cannot hide the
 * board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
    public class ScoreboardUIHandler : MonoBehaviour
    {
        [SerializeField] GameObject m_ScoreBoardObject;

        [SerializeField] GameObject m_TeamBoxCell;

        [SerializeField] Transform m_BoxGridObject;

        [SerializeField] TextMeshProUGUI m_GoalText;

        [SerializeField] Color m_EnemyColor;
        [SerializeField] Color m_FriendlyColor;

        PhotonServerHandler m_MultiplayerManager;

        /// <summary>
        /// Pool of team boxes reused across repopulations; each index matches a row position in the
        /// current standings.
        /// </summary>
        List<TeamStandingScoreboardUIHandler> m_TeamStandingsUI = new List<TeamStandingScoreboardUIHandler>();

        bool m_ShallStayOpen = false;

        Coroutine m_ShowForSecondsCoroutine;


        void Awake()
        {
            HideScoreboard();
            // Start relies on this finding a PhotonServerHandler in the scene.
            m_MultiplayerManager = FindObjectOfType<PhotonServerHandler>();
        }

        void Start()
        {
            m_MultiplayerManager.AddOnTeamScoresChanged(OnTeamBoardChanged);
            m_MultiplayerManager.AddShowScoreBoardAction(ShowForSeconds);
        }



        void Update()
        {
            if (m_ShallStayOpen)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                ShowScoreboard();
            }

            if (Input.GetKeyUp(KeyCode.Q))
            {
                HideScoreboard();
            }
        }

        void HideScoreboard()
        {
            m_ScoreBoardObject.SetActive(false);
        }

        void ShowScoreboard()
        {
            // The board becomes visible at once while PopulateTeams fills it, and its layout
            // settles one frame later.
            Populate();

            Finished();
        }


        void Finished()
        {
            m_ScoreBoardObject.SetActive(true);
        }


        void Populate()
        {
            StartCoroutine(PopulateTeams());
        }


        IEnumerator PopulateTeams()
        {
            TeamStandings standings = m_MultiplayerManager.GetTeamStandings();

            // Populate goal text
            m_GoalText.text = "GET " + standings.KillsToWin + " KILLS";

            int nrOfTeams = standings.GetNumberOfTeams();

            // indexOfFriendly is compared with i + 1 below, so the loop treats it as counting
            // teams from 1.
            var topTeams = standings.GetTopTeams(nrOfTeams, m_MultiplayerManager.LocalPlayer.GroupIndex, out int indexOfFriendly);
            LandLog.Log("Populating Scoreboard with: " + nrOfTeams.ToString() + " Teams!");

            for (int i = 0; i < nrOfTeams; i++)
            {
                GameObject box;
                TeamStandingScoreboardUIHandler boxHandler;

                var teamWrapper = m_MultiplayerManager.GetPlayersInTeam(topTeams[i].TeamIndex);


                // Boxes beyond the pool are instantiated and added to it; existing ones are reused
                // in place.
                if (i >= m_TeamStandingsUI.Count)
                {
                    box = Instantiate(m_TeamBoxCell);

                    boxHandler = box.GetComponent<TeamStandingScoreboardUIHandler>();
                    m_TeamStandingsUI.Add(boxHandler);
                }
                else
                {
                    boxHandler = m_TeamStandingsUI[i];
                    box = boxHandler.gameObject;
                }

                // i is the team's row position, starting at 0.
                boxHandler.Populate(teamWrapper, i, m_MultiplayerManager.LocalPlayer);


                if (i == indexOfFriendly - 1)
                {
                    box.GetComponent<Image>().color = m_FriendlyColor;
                }
                else
                {
                    box.GetComponent<Image>().color = m_EnemyColor;
                }


                // worldPositionStays keeps world values when reparenting, so the local scale is
                // reset to one afterwards.
                box.transform.SetParent(m_BoxGridObject, true);
                box.transform.localScale = Vector3.one;
                box.SetActive(true);

            }

            // So UI doesn't fuck up offsets
            yield return 0;
            m_BoxGridObject.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
            Canvas.ForceUpdateCanvases();

            //destroy the rest
            if (m_TeamStandingsUI.Count > nrOfTeams)
            {
                // Removing from the end backwards keeps the indices still to be removed valid; for
                // example, 5 pooled boxes and 3 teams remove index 4, then index 3.
                for (int i = m_TeamStandingsUI.Count - 1; i >= nrOfTeams; i--)
                {
                    Destroy(m_TeamStandingsUI[i].gameObject);
                    m_TeamStandingsUI.RemoveAt(i);
                }
            }

            // Registers on every populate; AddOnScoresChangedAction replaces the previous callback,
            // so it runs once per change.
            m_MultiplayerManager.AddOnScoresChangedAction(OnTeamBoardChanged);
        }


        /// <summary>
        /// Runs the action after the given number of frames; with 0, it runs on the coroutine's
        /// first step.
        /// </summary>
        IEnumerator WaitFramesThen(int frames, Action a)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return 0;
            }

            a();
        }

        void OnTeamBoardChanged()
        {
            // Once the game has ended, score changes no longer rebuild the board.
            if (m_MultiplayerManager.GameEnded) return;

            Populate();
        }


        public void ShowForSeconds(float time)
        {
            // A new timed display replaces one still waiting, so the earlier one cannot hide it early.
            if (m_ShowForSecondsCoroutine != null) StopCoroutine(m_ShowForSecondsCoroutine);
            m_ShowForSecondsCoroutine = StartCoroutine(ShowForSecondsCoroutine(time));
        }

        /// <summary>
        /// Waiting in real time keeps the duration in real seconds whatever Time.timeScale is.
        /// </summary>
        IEnumerator ShowForSecondsCoroutine(float time)
        {
            m_ShallStayOpen = true;
            ShowScoreboard();

            yield return new WaitForSecondsRealtime(time);

            HideScoreboard();
            // The Q handling resumes only after the board is hidden.
            m_ShallStayOpen = false;
        }
    }
}
