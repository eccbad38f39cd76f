/*
 * Draws floating name labels over other players. Each LateUpdate builds a list of PlayerNameSpot
 * snapshots, and RenderNames places a reusable pool of UI labels at their screen positions.
 * Outside the lobby states (WaitingForPlayers, CountDown), the list holds the debug transforms
 * plus team mates cached from the network handler. That cache is refreshed by a callback that Init
 * registers. In the lobby, the list holds every other player within 50 units. Every frame all
 * labels are hidden first and then shown again only for entries that qualify.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Landfall.Network
{
    public class TeamMateNames : MonoBehaviour
    {
        public GameObject playerNamePrefab;
        public Transform namesParent;
        public Transform[] debugTeammates;
        Camera cam;
        /// <summary>
        /// Label pool: slot p shows entry p of the current frame's list. It grows on demand but
        /// never shrinks, so extra slots just stay hidden.
        /// </summary>
        private List<TeamMateNameUI> teamMateUI = new List<TeamMateNameUI>();

        static TeamMateNames instance;
        PhotonServerHandler m_NetworkManager;
        /// <summary>
        /// Starts as an empty array so LateUpdate's Length check works before Init, or in matches
        /// that are not networked.
        /// </summary>
        TABGPlayerClient[] m_TeamMates = new TABGPlayerClient[0];
        /// <summary>
        /// Returns the instance set in Awake. If none is set yet, it searches the scene, and the
        /// result is null if no TeamMateNames exists.
        /// </summary>
        public static TeamMateNames Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TeamMateNames>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        void Start()
        {
            Init();
        }

        /// <summary>
        /// Hides any labels, then in a network match subscribes to team mate changes and reads the
        /// current team. If no handler is found it returns before setting cam, and RenderNames then
        /// picks a camera itself. The last line reads Player.localPlayer without a null check, so
        /// the local player must exist when Start runs.
        /// </summary>
        public void Init()
        {
            DisableNames();

            if (PhotonServerConnector.IsNetworkMatch)
            {
                m_NetworkManager = FindObjectOfType<PhotonServerHandler>();
                if (!m_NetworkManager)
                {
                    return;
                }

                m_NetworkManager.AddOnTeamMatesChangedAction(OnTeamMatesUpdated);
                m_TeamMates = m_NetworkManager.GetTeamMates(false, false);
            }

            cam = Player.localPlayer.m_playerCamera.GetComponent<Camera>();
        }

        /// <summary>
        /// Only runs as the callback registered in Init, after m_NetworkManager was assigned, and
        /// replaces the cached team array.
        /// </summary>
        void OnTeamMatesUpdated()
        {
            m_TeamMates = m_NetworkManager.GetTeamMates(false, false);
        }

        void LateUpdate()
        {
            bool isInLobby = ClientGameHandler.CurrentGameState == GameState.WaitingForPlayers || ClientGameHandler.CurrentGameState == GameState.CountDown;
            List<PlayerNameSpot> teamMates = new List<PlayerNameSpot>();

            // Outside the lobby, debug transforms are added first, so they take the lowest label
            // slots, ahead of the networked team mates.
            if (!isInLobby)
            {
                for (int i = 0; i < debugTeammates.Length; i++)
                {
                    teamMates.Add(new PlayerNameSpot(debugTeammates[i]));
                }
                if (PhotonServerConnector.IsNetworkMatch && m_TeamMates.Length > 0)
                {
                    for (int i = 0; i < m_TeamMates.Length; i++)
                    {
                        teamMates.Add(new PlayerNameSpot(m_TeamMates[i]));
                    }
                }
            }
            else
            {
                // In the lobby, the list holds every player who has a PlayerObject and is not the
                // local player, within a strict 50 units of the local torso. A player 49.9 units
                // away is shown; one at 50 is not.
                if (m_NetworkManager != null)
                {
                    TABGPlayerClient[] players = m_NetworkManager.AllPlayers;
                    for (int i = 0; i < players.Length; i++)
                    {
                        if (players[i].PlayerObject != null && players[i] != m_NetworkManager.LocalPlayer && Vector3.Distance(players[i].PlayerPosition, Player.localPlayer.Torso.transform.position) < 50)
                        {
                            teamMates.Add(new PlayerNameSpot(players[i]));
                        }
                    }
                }
            }

            // The list is rebuilt and copied to an array every frame, so labels always reflect the
            // current state.
            RenderNames(teamMates.ToArray());
        }

        /// <summary>
        /// Per-frame snapshot of where and whether to draw a name. The posistion field spelling is
        /// used as is elsewhere.
        /// </summary>
        public struct PlayerNameSpot
        {
            public PlayerNameSpot(Transform transform)
            {
                // Debug entries sit 0.4 units above their transform and always count as alive and
                // dropped, so they pass every filter.
                posistion = transform.position + Vector3.up * 0.4f;
                name = "DEBUG PLAYER NAME";
                IsDead = false;
                HasDropped = true;
            }

            /// <summary>
            /// With a NetworkPlayerHandler, the label goes 0.4 units above its head. Otherwise it
            /// uses the raw PlayerPosition without that offset.
            /// </summary>
            public PlayerNameSpot(TABGPlayerClient player)
            {
                if (player.NetworkPlayerHandler)
                {
                    posistion = player.NetworkPlayerHandler.m_Head.position + Vector3.up * 0.4f;
                }
                else
                {
                    posistion = player.PlayerPosition;
                }

                name = player.PlayerName;
                IsDead = player.IsDead;
                HasDropped = player.HasDropped;
            }

            public Vector3 posistion;
            public string name;
            public bool IsDead;
            public bool HasDropped;
        }

        public void RenderNames(PlayerNameSpot[] teamMates)
        {
            string name;

            // Tops up the pool to one label per entry. With 3 labels and 5 entries, 2 prefabs are
            // instantiated under namesParent.
            if (teamMates.Length > teamMateUI.Count)
            {
                int count = teamMates.Length - teamMateUI.Count;

                for (int i = 0; i < count; i++)
                {
                    GameObject obj = Instantiate(playerNamePrefab, namesParent);
                    obj.SetActive(true);
                    teamMateUI.Add(obj.GetComponent<TeamMateNameUI>());
                }
            }

            // Hiding everything here means skipped entries, and pool slots beyond the list length,
            // stay invisible this frame.
            DisableNames();

            for (int p = 0; p < teamMates.Length; p++)
            {
                name = teamMates[p].name;

                // A destroyed label is skipped rather than removed, so slot indexes stay matched
                // to entry indexes.
                if (teamMateUI[p] == null)
                {
                    continue;
                }

                if (teamMates[p].IsDead)
                {
                    teamMateUI[p].gameObject.SetActive(false);
                    continue;
                }

                // Outside the lobby, players who have not yet dropped get no label. In the lobby,
                // this check is skipped.
                if ((ClientGameHandler.CurrentGameState == GameState.WaitingForPlayers || ClientGameHandler.CurrentGameState == GameState.CountDown) == false && !teamMates[p].HasDropped)
                {
                    teamMateUI[p].gameObject.SetActive(false);
                    continue;
                }

                ScaleSizePerCharacter(teamMateUI[p].image, name.Length);

                // Picks a camera when none is cached or it is inactive: the local player's first,
                // then the spectated player's. If neither exists, return ends this frame's pass,
                // and the remaining labels stay hidden.
                if ((cam == null || !cam.gameObject.activeInHierarchy))
                {
                    if (Player.localPlayer != null)
                        cam = Player.localPlayer.m_playerCamera.GetComponent<Camera>();
                    else if (Player.spectatingPlayer != null)
                        cam = Player.spectatingPlayer.m_playerCamera.GetComponent<Camera>();
                    else
                        return;
                }

                teamMateUI[p].worldPos = teamMates[p].posistion;
                teamMateUI[p].transform.position = cam.WorldToScreenPoint(teamMateUI[p].worldPos);
                teamMateUI[p].SetDistance();

                // Tests a point 1.3 units above the label's anchor in camera space. Only z > 0 (in
                // front of the camera) shows the label, because WorldToScreenPoint also returns
                // positions for points behind it.
                Vector3 cameraSpacePos = cam.transform.InverseTransformPoint(teamMateUI[p].worldPos + (Vector3.up * 1.3f));
                if (cameraSpacePos.z > 0)
                {
                    // The label is activated only when inactive, but the name is set again every
                    // visible frame.
                    if (!teamMateUI[p].gameObject.activeSelf)
                        teamMateUI[p].gameObject.SetActive(true);
                    teamMateUI[p].SetPlayerName(name);
                }
            }
        }

        /// <summary>
        /// The width follows the name length; a 10-character name gives 5 + 10 × 8.1 = 86 wide by
        /// 14.87 high.
        /// </summary>
        void ScaleSizePerCharacter(Image img, int characters)
        {
            // Letters start at 5 width and 14.87 in height
            // 8.1 is added to the width per character
            img.rectTransform.sizeDelta = new Vector2(5f + characters * 8.1f, 14.87f);
        }

        /// <summary>
        /// Hides only the labels that are active, leaving inactive ones untouched.
        /// </summary>
        void DisableNames()
        {
            for (int i = 0; i < teamMateUI.Count; i++)
            {
                if (teamMateUI[i].gameObject.activeSelf)
                {
                    teamMateUI[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
