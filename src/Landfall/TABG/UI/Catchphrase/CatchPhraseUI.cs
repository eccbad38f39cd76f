using FMODUnity;
using UnityEngine;

namespace Landfall.TABG.UI.Catchphrase
{
    /// <summary>
    /// The catchphrase editor: shows the saved voice, previews words and saves a newly picked voice
    /// with the current phrases and pitch.
    /// </summary>
    public class CatchPhraseUI : MonoBehaviour
    {
        [SerializeField] private GameObject m_PhraseList;
        [SerializeField] private CatchphraseVoiceButtonUI m_VoiceButton;

        private string[] m_Phrases;
        private string m_VoiceID;
        private float m_Pitch;

        /// <summary>
        /// Key actions are added in Start, after PhotonServerConnector.Awake has cleared them.
        /// </summary>
        private void Start()
        {
            PlayFabManager.AddKeyAction(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, LoadCatchphrase);
            LoadCatchphrase();
        }

        private void LoadCatchphrase()
        {
            string saved = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
            CatchPhraseBank.ParseCatchphrasePlayfabString(string.IsNullOrEmpty(saved) ? PlayfabKeys.STANDARD_CATCHPHRASE : saved, out m_Phrases, out m_VoiceID, out m_Pitch);
            m_VoiceButton.Select(CatchPhraseBank.Instance.GetVoiceFromItemID(m_VoiceID));
        }

        public void CloseList()
        {
            m_PhraseList.SetActive(false);
        }

        public void PlayOneshot(string wordEvent)
        {
            RuntimeManager.PlayOneShot(wordEvent);
        }

        public void SelectVoice(CatchPhraseVoice voice)
        {
            m_VoiceID = voice.itemID;
            m_VoiceButton.Select(voice);
            PlayFabManager.SaveCatchphrase(m_Phrases, m_VoiceID, m_Pitch);
        }
    }
}
