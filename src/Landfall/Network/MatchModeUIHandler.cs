/*
 * Keeps the chosen match mode and squad-fill flag in static matchmaking settings, and shows the
 * mode in a dropdown. The dropdown's options are the MatchMode names minus an exclusion list.
 * Awake sets defaults, lets the saved mode override them and builds the options. Start then hooks
 * up the toggle and dropdown listeners, so dropdown changes made during Awake never reach
 * MatchModeSwitch. SetMatchMode only moves the dropdown selection; the dropdown's onValueChanged
 * callback, MatchModeSwitch, parses the option text into the settings and saves it.
 * ValidateMatchMode rebuilds the exclusion list from a lobby's member count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
    public class MatchModeUIHandler : MonoBehaviour
    {
        /// <summary>
        /// The first instance to wake is kept, and any later one removes its own component in
        /// Awake.
        /// </summary>
        private static MatchModeUIHandler _instance;
        public static MatchModeUIHandler Instance => _instance;

        [SerializeField] private TMP_Dropdown m_MatchModeDropdown;
        [SerializeField] private Toggle m_FillUpSquadToggle;
        /// <summary>
        /// Static, so the settings and the exclusion list below are shared by every instance and
        /// outlive any one of them.
        /// </summary>
        private static MatchmakingSettings m_MatchmakingSettings;
        private static System.Collections.Generic.List<MatchMode> m_ExcludedMatchModes = new System.Collections.Generic.List<MatchMode>();

        public MatchMode CurrentMatchMode => m_MatchmakingSettings.MatchMode;


        void Awake()
        {
            if (_instance != null)
            {
                // Destroy(this) removes only this component and leaves its GameObject in place.
                Destroy(this);
                return;
            }


            _instance = this;
            // Order matters: defaults first, then the saved mode overrides them, then the options
            // are rebuilt and the kept mode is selected again by name.
            InitMatchmakingSettings();
            LoadSavedMatchMode();
            RefreshMatchModeDropdown();
        }



        void Start()
        {
            InitListeners();
            InitReferences();
        }


        

        void InitMatchmakingSettings()
        {
            m_MatchmakingSettings.GameMode = GameMode.BattleRoyale;
            m_MatchmakingSettings.MatchMode = MatchMode.SOLO;
            m_MatchmakingSettings.FillUpSquad = false;
        }


        void InitReferences()
        {
            InitMatchmodeDropDown();
        }

        void InitListeners()
        {
            m_FillUpSquadToggle.onValueChanged.AddListener(OnFillUpSquadToggleChanged);
        }


        public void LoadSavedMatchMode()
        {

            // The position of a name in GetNames is cast to MatchMode and used as the dropdown
            // index. This relies on the enum values running 0, 1, 2... in declaration order, and
            // on the dropdown listing the names in that order at this point.
            var matchModeNames = System.Enum.GetNames(typeof(MatchMode));

            // With no saved key, or a saved string that matches no name, the current mode is left
            // unchanged.
            if (PlayerPrefs.HasKey(TABGKeys.MATCHMODE_KEY))
            {
                var savedMatchMode = PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY);
                Debug.Log("Has saved matchmode: " + savedMatchMode);

                for (int i = 0; i < matchModeNames.Length; ++i)
                {
                    if (matchModeNames[i] == savedMatchMode)
                    {
                        m_MatchmakingSettings.MatchMode = (MatchMode)i;
                        m_MatchModeDropdown.value = i;
                        m_MatchModeDropdown.RefreshShownValue();
                        break;
                    }
                }
            }
        }


        void OnFillUpSquadToggleChanged(bool newValue)
        {
            // GetComponentInChildren also searches the toggle's own GameObject, so the first Image
            // found there or below is tinted: green when on, white when off.
            var image = m_FillUpSquadToggle.GetComponentInChildren<Image>();
            image.color = newValue ? Color.green : Color.white;

            m_MatchmakingSettings.FillUpSquad = newValue;
        }

        void InitMatchmodeDropDown()
        {
            var matchModeNames = System.Enum.GetNames(typeof(MatchMode));

            m_MatchModeDropdown.ClearOptions();
            // Lists every MatchMode name; the RefreshMatchModeDropdown call below then removes the
            // excluded ones.
            m_MatchModeDropdown.AddOptions(new System.Collections.Generic.List<string>(matchModeNames));

            // From here on, every change of dropdown value, including ones made in code, goes
            // through MatchModeSwitch.
            m_MatchModeDropdown.onValueChanged.AddListener(MatchModeSwitch);

            var size = m_MatchModeDropdown.template.sizeDelta;
            // The template height becomes one Content height per option; for example, a Content 30
            // high with 3 options gives 90.
            size.y = (m_MatchModeDropdown.template.FindChildRecursively("Content") as RectTransform).sizeDelta.y * matchModeNames.Length;
            m_MatchModeDropdown.template.sizeDelta = size;

            RefreshMatchModeDropdown();
        }



        void MatchModeSwitch(int newMatchMode)
        {
            // The option text, not the index, picks the mode, because exclusions shift the
            // indices; the text parses because options are built from MatchMode names.
            string newMatchModeString = m_MatchModeDropdown.options[newMatchMode].text;

            m_MatchmakingSettings.MatchMode = (MatchMode)(System.Enum.Parse(typeof(MatchMode), newMatchModeString));

            Debug.Log("Changing matchmode to: " + m_MatchmakingSettings.MatchMode.ToString());
            // Each change is saved at once, and this key is what LoadSavedMatchMode reads on the
            // next Awake.
            PlayerPrefs.SetString(TABGKeys.MATCHMODE_KEY, m_MatchmakingSettings.MatchMode.ToString());
            PlayerPrefs.Save();
        }


        public void SetMatchMode(string matchMode)
        {
            // Enum.Parse is case-sensitive here and throws on a string that names no MatchMode.
            var matchModeE = (MatchMode)(System.Enum.Parse(typeof(MatchMode), matchMode));

            SetMatchMode(matchModeE);
        }

        void SetMatchMode(MatchMode m)
        {
            // If the mode is not among the current options, for example because it is excluded,
            // the loop finds nothing and the first option is chosen.
            int matchModeInt = 0;

            var options = m_MatchModeDropdown.options;

            for (int i = 0; i < options.Count; ++i)
            {
                if (options[i].text == m.ToString())
                {
                    matchModeInt = i;
                    break;
                }
            }

            // Only a real change is assigned, so the save in MatchModeSwitch runs just when the
            // selection moves.
            if (m_MatchModeDropdown.value != matchModeInt)
            {
                m_MatchModeDropdown.value = matchModeInt;
            }
        }

        void ExcludeMatchModeFromDropDown(MatchMode mode)
        {
            // The list stays free of duplicates, and the dropdown is rebuilt even when nothing
            // changed.
            if (!m_ExcludedMatchModes.Contains(mode))
            {
                m_ExcludedMatchModes.Add(mode);
            }

            RefreshMatchModeDropdown();
        }


        void IncludeMatchModeFromDropDown(MatchMode mode)
        {
            if (m_ExcludedMatchModes.Contains(mode))
            {
                m_ExcludedMatchModes.Remove(mode);
            }

            RefreshMatchModeDropdown();
        }


        void RefreshMatchModeDropdown()
        {
            // Options follow GetValues order with excluded modes left out; for example, if the
            // enum held SOLO, DUO, SQUAD, excluding DUO would leave SOLO, SQUAD.
            var matchModes = System.Enum.GetValues(typeof(MatchMode));

            System.Collections.Generic.List<string> newMatchModeOptions = new System.Collections.Generic.List<string>();
            foreach (MatchMode mode in matchModes)
            {
                if (!m_ExcludedMatchModes.Contains(mode))
                {
                    newMatchModeOptions.Add(mode.ToString());
                }
            }

            m_MatchModeDropdown.ClearOptions();
            m_MatchModeDropdown.AddOptions(newMatchModeOptions);

            // If the current mode was excluded, the first remaining option replaces it directly
            // and is saved; options[0] needs at least one mode still listed.
            if (!newMatchModeOptions.Contains(m_MatchmakingSettings.MatchMode.ToString()))
            {
                m_MatchmakingSettings.MatchMode = (MatchMode)(System.Enum.Parse(typeof(MatchMode), m_MatchModeDropdown.options[0].text));
                m_MatchModeDropdown.value = 0;
                LandLog.Log("Previuous matchmode is no longer active: Switching to: " + m_MatchmakingSettings.MatchMode.ToString());

                PlayerPrefs.SetString(TABGKeys.MATCHMODE_KEY, m_MatchmakingSettings.MatchMode.ToString());
                PlayerPrefs.Save();
            }
            else
            {
                // ClearOptions reset the dropdown to the first option; it shows the kept mode again.
                m_MatchModeDropdown.value = newMatchModeOptions.IndexOf(m_MatchmakingSettings.MatchMode.ToString());
            }

            var size = m_MatchModeDropdown.template.sizeDelta;
            // Same sizing as in InitMatchmodeDropDown, using the shortened option count.
            size.y = (m_MatchModeDropdown.template.FindChildRecursively("Content") as RectTransform).sizeDelta.y * newMatchModeOptions.Count;
            m_MatchModeDropdown.template.sizeDelta = size;
        }


        public MatchmakingSettings GetMatchmakingSettings()
        {
            return m_MatchmakingSettings;
        }

        public void ValidateMatchMode(ClientSteamLobby lobby)
        {
            // A null lobby counts as playing alone, with size 1.
            int lobbySize;
            if (lobby == null)
            {
                lobbySize = 1;
            }
            else
            {
                lobbySize = lobby.NumberOfMembers;
            }

            // Captured before the exclusions, because excluding the current mode can already
            // replace it through RefreshMatchModeDropdown.
            var previousMatchMode = m_MatchmakingSettings.MatchMode;

            // SOLO and SQUAD are allowed again and DUO is excluded for every lobby size; after
            // that, SOLO is excluded for 2 or more members.
            IncludeMatchModeFromDropDown(MatchMode.SOLO);
            IncludeMatchModeFromDropDown(MatchMode.SQUAD);
            ExcludeMatchModeFromDropDown(MatchMode.DUO);

            if (lobbySize > 1)
            {
                ExcludeMatchModeFromDropDown(MatchMode.SOLO);
                if (lobbySize > 2)
                {
                    ExcludeMatchModeFromDropDown(MatchMode.DUO);
                }
            }


            // Reads the mode as left after the exclusions above. A SOLO or DUO mode that no longer
            // fits is mapped to a larger one; for example, SOLO with 2 members becomes DUO, and
            // with 3 it becomes SQUAD.
            switch (m_MatchmakingSettings.MatchMode)
            {
                case MatchMode.SOLO:
                    if (lobbySize > 1)
                    {
                        if (lobbySize == 2)
                        {
                            previousMatchMode = MatchMode.DUO;
                        }
                        else
                        {
                            previousMatchMode = MatchMode.SQUAD;
                        }
                    }

                    break;

                case MatchMode.DUO:
                    if (lobbySize > 2)
                    {
                        previousMatchMode = MatchMode.SQUAD;
                    }

                    break;
            }

            // SetMatchMode selects the first option when the chosen mode is excluded, as DUO is
            // here.
            SetMatchMode(previousMatchMode);
        }

        public void SetMatchModeDropdownActive(bool active)
        {
            m_MatchModeDropdown.interactable = active;
        }
    }
}
