/*
 * One entry in the voice drop-down. Hovering highlights it and plays a random sample word from its
 * voice. Clicking closes the drop-down and selects the voice.
 */
using System;
using System.Linq;
using Landfall.TABG.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Landfall.TABG.UI.Catchphrase
{
    public class CatchphraseVoiceCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public CatchphraseVoiceButtonDropdown dropdown;
        public CatchPhraseUI ui;
        public TextMeshProUGUI nameText;
        public UnityEngine.UI.Image icon;
        public UnityEngine.UI.Image selectedImage;
        private CatchPhraseVoice voice;
        private bool playPreviewSound = true;

        /// <summary>
        /// Returns the cell's own GameObject so the drop-down can track it and later destroy it.
        /// </summary>
        public GameObject Setup(CatchPhraseVoice voice)
        {
            this.voice = voice;
            gameObject.SetActive(true);
            icon.enabled = voice.Icon;
            icon.sprite = voice.Icon;
            nameText.text = voice.DisplayName;
            return gameObject;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (playPreviewSound)
            {
                // The integer form of Random.Range excludes its maximum, so the index falls
                // between 0 and Count minus one; the chosen entry's value is what gets played.
                ui.PlayOneshot(voice.AllWords.ElementAt(UnityEngine.Random.Range(0, voice.AllWords.Count)).Value);
            }
            selectedImage.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            selectedImage.enabled = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            dropdown.Close();
            ui.SelectVoice(voice);
        }

        public void TurnOffHover()
        {
            // A one-way switch: nothing turns previews back on, so a silenced cell stays silent
            // until the drop-down replaces it.
            playPreviewSound = false;
        }
    }
}
