/*
 * One row in the server browser list. Setup copies a server's info into the labels and records the
 * row's default background and banner colours. A click passes the row to the callback given in
 * Setup. OnSelect and OnDeselect swap between the default and selected colours, so Setup must run
 * before either of them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
using Landfall.Network;
using UnityEngine.EventSystems;

namespace Landfall.TABG.UI
{
    public class ServerBrowserServerCell : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The info given in Setup, which the browser passes to the details panel when this row is
        /// selected.
        /// </summary>
        public CommunityServerInfo ServerInfo { get; private set; }

        [SerializeField]
        private TextMeshProUGUI serverName;
        [SerializeField]
        private TextMeshProUGUI playerCountText;
        [SerializeField]
        private TextMeshProUGUI gameStateText;
        [SerializeField]
        private TextMeshProUGUI gamemodeText;
        [SerializeField]
        private TextMeshProUGUI squadModeText;
        [SerializeField]
        private GameObject passwordProtected;
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the field name bannerImage.
        /// </summary>
        [FormerlySerializedAs("bannerImage"), SerializeField]
        private Image m_bannerImage;

        /// <summary>
        /// Set per row by the list owner. The null check in the click handler lets a row be clicked
        /// before Setup without error.
        /// </summary>
        private Action<ServerBrowserServerCell> onClickAction;

        private Image m_bgImage;

        private Color m_defaultBGColor;
        public Color m_selectedBGColor;

        private Color m_defaultHeaderColor;
        public Color m_selectedBannerColor;

        public void Setup(CommunityServerInfo serverInfo, Action<ServerBrowserServerCell> onClickAction)
        {
            this.onClickAction = onClickAction;
            serverName.text = serverInfo.serverName;
            this.ServerInfo = serverInfo;
            passwordProtected.SetActive(serverInfo.passworded);

            m_bgImage = GetComponent<Image>();
            // The default colours are captured in Setup, so they match the prefab's colours before
            // any selection tint.
            m_defaultBGColor = m_bgImage.color;
            m_defaultHeaderColor = m_bannerImage.color;

            playerCountText.text = serverInfo.playersOnServer.ToString() + "/" + serverInfo.maxPlayers.ToString();
            gameStateText.text = serverInfo.acceptingPlayers ? "WAITING FOR PLAYERS" : "GAME IN PROGRESS";
            gamemodeText.text = serverInfo.gamemode;
            squadModeText.text = serverInfo.squadMode.ToString();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClickAction?.Invoke(this);
        }

        public void OnSelect()
        {
            m_bgImage.color = m_selectedBGColor;
            m_bannerImage.color = m_selectedBannerColor;
        }

        public void OnDeselect()
        {
            // Restores the colours saved in Setup, undoing OnSelect.
            m_bgImage.color = m_defaultBGColor;
            m_bannerImage.color = m_defaultHeaderColor;
        }
    }
}
