/*
 * Builds one portrait per member of a chosen team under this object's first child, and keeps
 * health, downed and dead displays in step every frame. In a network match, Init subscribes
 * OnTeamMatesUpdated to both team-change events and calls it once. That call picks the team,
 * caches its members and rebuilds the portraits. Update then copies each member's state into the
 * portrait at the same index. hpBars, names, deadGraphics and m_TeamMates must therefore stay
 * index-aligned and the same length.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Game;

namespace Landfall.Network
{
    public class TeamPortraitsHandler : MonoBehaviour
    {
        PhotonServerHandler m_NetworkManager;
        /// <summary>
        /// Null until the first successful team lookup; Update does nothing while it is null.
        /// </summary>
        TABGPlayerClient[] m_TeamMates;
        private HealthBarHandler[] hpBars;
        private TextMeshProUGUI[] names;
        private GameObject[] deadGraphics;
        public GameObject portraitPrefab;
        public Color[] colors;
        /// <summary>
        /// Count of portraits last built. Update rebuilds the portraits when this differs from
        /// m_TeamMates.Length.
        /// </summary>
        private int currentPlayerCount = 0;
        public bool friends = true;
        /// <summary>
        /// Static, so every instance shares the colour database that Init last assigned.
        /// </summary>
        static TABGColourDatabase m_ColourDatabase;

        /// <summary>
        /// When true, the local player's own group is shown instead of team 0 or 1.
        /// </summary>
        public bool m_ShowFriendly = false;

        void Start()
        {
            Init();
        }

        /// <summary>
        /// Outside network matches nothing is subscribed and no portraits are built. A missing
        /// handler instance also returns before subscribing.
        /// </summary>
        public void Init()
        {
            if (PhotonServerConnector.IsNetworkMatch)
            {
                m_ColourDatabase = TABGColourDatabase.Instance;

                m_NetworkManager = PhotonServerHandler.instance;
                if (!m_NetworkManager)
                {
                    return;
                }

                m_NetworkManager.AddOnTeamsUpdatedAction(OnTeamMatesUpdated);
                m_NetworkManager.AddOnTeamMatesChangedAction(OnTeamMatesUpdated);
                OnTeamMatesUpdated();
            }
        }

        void OnTeamMatesUpdated()
        {
            // friends true reads team 0, and false reads team 1. m_ShowFriendly below replaces
            // that choice.
            TeamWrapper teamWrapper = m_NetworkManager.GetPlayersInTeam((byte)(friends ? 0 : 1));

            if (m_ShowFriendly)
            {
                teamWrapper = m_NetworkManager.GetPlayersInTeam(m_NetworkManager.LocalPlayer.GroupIndex);
            }

            // A null result keeps the previous members and portraits unchanged.
            if (teamWrapper == null)
            {
                return;
            }

            m_TeamMates = teamWrapper.PlayersInTeam.ToArray();
            currentPlayerCount = m_TeamMates.Length;
            SetUpPortraits();
        }

        private void Update()
        {
            if (!PhotonServerConnector.IsNetworkMatch)
            {
                return;
            }

            if (m_TeamMates == null)
            {
                return;
            }

            if (currentPlayerCount != m_TeamMates.Length)
            {
                currentPlayerCount = m_TeamMates.Length;
                SetUpPortraits();
            }

            // hpBars stays null until SetUpPortraits has run at least once.
            if (hpBars == null)
            {
                return;
            }
            for (int i = 0; i < hpBars.Length; i++)
            {
                hpBars[i].hpToDistplay = m_TeamMates[i].Health;
                hpBars[i].displayDowned = m_TeamMates[i].IsDowned;

                // The slot is null when the portrait prefab had no child named "Death". That
                // portrait still gets health updates but no death toggle.
                if (deadGraphics[i] == null)
                {
                    continue;
                }

                // SetActive is called only when the shown state differs from IsDead.
                if (deadGraphics[i].activeSelf != m_TeamMates[i].IsDead)
                {
                    deadGraphics[i].SetActive(m_TeamMates[i].IsDead);
                }
            }
        }

        /// <summary>
        /// Destroys every existing child of this object's first child, then builds
        /// currentPlayerCount new portraits. This object must have at least one child. Callers set
        /// currentPlayerCount to m_TeamMates.Length first, so the arrays match the team.
        /// </summary>
        void SetUpPortraits()
        {
            int childCount = this.transform.GetChild(0).childCount;
            Transform[] children = new Transform[childCount];
            for (int i = 0; i < childCount; i++)
            {
                children[i] = this.transform.GetChild(0).GetChild(i);
            }
            for (int i = 0; i < children.Length; i++)
            {
                Destroy(children[i].gameObject);
            }

            hpBars = new HealthBarHandler[currentPlayerCount];
            names = new TextMeshProUGUI[currentPlayerCount];
            deadGraphics = new GameObject[currentPlayerCount];

            for (int i = 0; i < currentPlayerCount; i++)
            {
                GameObject portrait = Instantiate(portraitPrefab);
                // Passing false keeps the prefab's local layout relative to the container instead
                // of preserving its world position.
                portrait.transform.SetParent(this.transform.GetChild(0), false);
                hpBars[i] = portrait.GetComponentInChildren<HealthBarHandler>();
                hpBars[i].specificHP = true;
                names[i] = portrait.GetComponentInChildren<TextMeshProUGUI>();
                names[i].text = m_TeamMates[i].PlayerName;

                // The name is tinted only when colors has more entries than PlayerTeamIndex. The
                // tint itself comes from the database by ColourIndex. With 4 colors, team index 3
                // is tinted, and index 4 keeps the prefab colour.
                if (colors.Length > m_TeamMates[i].PlayerTeamIndex)
                {
                    names[i].color = m_ColourDatabase.GetColourByIndex(m_TeamMates[i].ColourIndex);
                }

                portrait.transform.localScale = Vector3.one;

                // Searches the whole portrait hierarchy for a child named "Death" to use as its
                // dead graphic.
                Transform deathParticles = portrait.transform.FindChildRecursively("Death");

                if (deathParticles == null)
                {
                    continue;
                }

                deadGraphics[i] = deathParticles.gameObject;
            }
        }
    }
}
