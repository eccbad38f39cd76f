/*
 * Lists community servers and tracks which row is selected. Refresh clears the list, shows the
 * loading indicator and asks the backend for servers matching this build's version. One row is
 * made per server, each with Select as its click callback. Select keeps at most one row
 * highlighted and passes that row's info, or null, to the details panel.
 */
using System;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

namespace Landfall.TABG.UI
{
    public class ServerBrowserUI : MonoBehaviour
    {
        [SerializeField]
        private Transform m_contentParent;
        [SerializeField]
        private GameObject m_cellPrefab;
        [SerializeField]
        private GameObject m_loadingGameObject;
        [SerializeField]
        private GameObject m_listHeaderGameObject;
        [SerializeField]
        private ServerBrowserSelectedServerUI m_selectedServerUI;

        private List<ServerBrowserServerCell> m_spawnedCells = new List<ServerBrowserServerCell>();
        private ServerBrowserServerCell m_selectedCell;

        private void OnEnable()
        {
            // The list is cleared and the selection dropped before loading, so rows from the last
            // visit don't show.
            ClearList();
            m_loadingGameObject.gameObject.SetActive(true);
            m_listHeaderGameObject.gameObject.SetActive(false);

            Select(null);

            Connected();
        }

        private void OnDisable()
        {
            // Loading and header states are reset so that the next opening starts from a known
            // state.
            m_loadingGameObject.gameObject.SetActive(false);
            m_listHeaderGameObject.gameObject.SetActive(true);
        }

        private void Connected()
        {
            Refresh();
        }

        public void Refresh()
        {
            // Deselecting before ClearList keeps m_selectedCell from holding a row that is about
            // to be destroyed.
            Select(null);
            ClearList();

            m_loadingGameObject.gameObject.SetActive(true);
            m_listHeaderGameObject.gameObject.SetActive(false);
            CommunityBackendAPI.GetServerList(new BackendGetServerLIstVersionRequest()
            {
                Version = ServerConnector.APP_VERSION,
            }, (ServerListResult infos) =>
            {
                m_loadingGameObject.gameObject.SetActive(false);
                m_listHeaderGameObject.gameObject.SetActive(true);

                // The list is cleared again in the callback, so a reply arriving after another
                // Refresh replaces the rows instead of adding to them.
                ClearList();

                foreach (CommunityServerInfo info in infos.servers)
                {
                    ServerBrowserServerCell cell = Instantiate(m_cellPrefab, m_contentParent).GetComponent<ServerBrowserServerCell>();
                    cell.gameObject.SetActive(true);
                    cell.Setup(info, Select);

                    m_spawnedCells.Add(cell);
                }
            }, () =>
            {
                // On failure a message is queued, the indicator is hidden and the list stays
                // empty.
                GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage("Error, failed to fetch server list");
                m_loadingGameObject.gameObject.SetActive(false);
                m_listHeaderGameObject.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Deselects the previous row, highlights the new one and updates the details panel.
        /// Passing null clears the highlight and hides the panel.
        /// </summary>
        private void Select(ServerBrowserServerCell cell)
        {
            if (m_selectedCell != null)
                m_selectedCell.OnDeselect();
            m_selectedCell = cell;
            if(cell != null)
                cell.OnSelect();
            m_selectedServerUI.Select(cell != null ? cell.ServerInfo : null);
        }

        /// <summary>
        /// Destroys every row. Callers drop the selection first so no destroyed row stays selected.
        /// </summary>
        private void ClearList()
        {
            foreach (ServerBrowserServerCell spawnedCell in m_spawnedCells)
            {
                Destroy(spawnedCell.gameObject);
            }
            m_spawnedCells.Clear();
        }
    }
}
