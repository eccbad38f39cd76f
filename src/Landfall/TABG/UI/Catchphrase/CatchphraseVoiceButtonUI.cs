/*
 * A button that shows the currently chosen catchphrase voice; hovering shows a highlight and
 * clicking opens or closes the voice drop-down.
 */
using Landfall.TABG.UI.Catchphrase;
using Landfall.TABG.UI.Tooltip;
using Landfall.TABG.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Landfall.TABG.UI.Catchphrase
{
    public class CatchphraseVoiceButtonUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public CatchphraseVoiceButtonDropdown dropdown;
        [SerializeField]
        private UnityEngine.UI.Image m_voiceIcon;
        [SerializeField]
        private UnityEngine.UI.Image m_selectionImage;
        [SerializeField]
        private TextMeshProUGUI m_voiceText;

        /// <summary>
        /// Refreshes only the icon and name from the given voice; the drop-down is left as it is.
        /// </summary>
        public void Select(CatchPhraseVoice voice)
        {
            // Unity's bool conversion hides the icon image when the voice has no sprite.
            m_voiceIcon.enabled = voice.Icon;
            m_voiceIcon.sprite = voice.Icon;
            m_voiceText.text = voice.DisplayName;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            m_selectionImage.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_selectionImage.enabled = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            dropdown.Toggle();
        }
    }
}
