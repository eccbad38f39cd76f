/*
 * A drop-down list of the catchphrase voices the player owns. Opening it closes the catchphrase
 * list, plays the open animation and rebuilds one cell per owned voice. Closing it plays the close
 * animation and silences the cells' hover previews.
 */
using System.Collections.Generic;
using Landfall.TABG.UI.Tooltip;
using Landfall.TABG.UI;
using UnityEngine;
using UnityEngine.Rendering;

namespace Landfall.TABG.UI.Catchphrase
{
    public class CatchphraseVoiceButtonDropdown : MonoBehaviour
    {
        public CatchPhraseUI ui;
        public GameObject prefab;
        [SerializeField]
        private CurveAnimation m_openCloseAnim;
        private List<GameObject> spawnedObjects = new List<GameObject>();
        private bool open = false;

        public void Open()
        {
            ui.CloseList();
            m_openCloseAnim.PlayIn();
            open = true;
            // The cells are rebuilt on every open, so the list follows ownership changes and each
            // fresh cell starts with its preview sound enabled.
            ClearList();
            PopulateList();
        }

        private void PopulateList()
        {
            var availableVoices = PlayFabManager.GetPlayerOwnedCatchphraseVoices();
            foreach (var id in availableVoices)
            {
                var voice = CatchPhraseBank.Instance.GetVoiceFromItemID(id);
                
                // Clones the template as its sibling; the cell's Setup activates the clone, so the
                // template itself can stay inactive.
                var item = Instantiate(prefab, prefab.transform.parent);
                var cell = item.GetComponent<CatchphraseVoiceCell>();
                spawnedObjects.Add(cell.Setup(voice));

            }
        }
        
        private void ClearList()
        {
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                Destroy(spawnedObjects[i]);
            }
            spawnedObjects.Clear();
        }

        public void Close()
        {
            m_openCloseAnim.PlayOut();
            open = false;
            // The cells stay until the next Open; turning off hover stops them from playing
            // previews while the list is closed.
            for (int i = 0; i < spawnedObjects.Count; i++)
            {
                var comp = spawnedObjects[i].GetComponent<CatchphraseVoiceCell>();
                comp.TurnOffHover();
            }
        }

        public void Toggle()
        {
            if (!open)
            {
                Open();
            }
            else
            {
                Close();
            }
        }
    }
}
