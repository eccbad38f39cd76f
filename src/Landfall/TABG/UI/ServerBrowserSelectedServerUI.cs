/*
 * Shows the details of the server picked in the browser and connects to it. Select fills the
 * panel, or hides it for null, and keeps the server info. AttemptConnect sends the server ID and
 * any password to the community backend. Depending on the shape of the reply, it connects straight
 * to an IP and port or through the relay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Net;
using Landfall.Network;

namespace Landfall.TABG.UI
{
    public class ServerBrowserSelectedServerUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_serverName;
        [SerializeField]
        private TextMeshProUGUI m_playersOnServer;
        [SerializeField]
        private TextMeshProUGUI m_serverStateText;
        [SerializeField]
        private TextMeshProUGUI m_serverDescriptionText;
        [SerializeField]
        private GameObject m_passwordProtectedIcon;
        [SerializeField]
        private TMP_InputField m_inputField;
        [SerializeField]
        private Button m_ConnectButton;
        [SerializeField]
        private GameObject m_selectionParent;

        private CommunityServerInfo m_serverInfo;

        public void Select(CommunityServerInfo serverInfo)
        {
            // Select(null) hides the panel but leaves m_serverInfo as it was, so AttemptConnect
            // still refers to the last server shown.
            m_selectionParent.gameObject.SetActive(serverInfo != null);
            if (serverInfo != null)
            {
                m_serverName.text = serverInfo.serverName;
                m_passwordProtectedIcon.gameObject.SetActive(serverInfo.passworded);
                m_inputField.gameObject.SetActive(serverInfo.passworded);
                // Any typed password is cleared on each new selection, and without firing change
                // events.
                m_inputField.SetTextWithoutNotify("");
                m_serverInfo = serverInfo;
                m_playersOnServer.text = serverInfo.playersOnServer.ToString() + "/" + serverInfo.maxPlayers.ToString();
                m_serverStateText.text = serverInfo.acceptingPlayers ? "WAITING FOR PLAYERS" : "GAME IN PROGRESS";
                // A literal "/n" in the description becomes a real line break.
                m_serverDescriptionText.text = serverInfo.serverDescription.Replace(@"/n", Environment.NewLine);

                // The button is hidden and disabled for servers not taking players. AttemptConnect
                // repeats the check in case it is called another way.
                m_ConnectButton.interactable = m_serverInfo.acceptingPlayers;
                m_ConnectButton.gameObject.SetActive(m_serverInfo.acceptingPlayers);
            }
        }

        public void AttemptConnect()
        {
            if (!m_serverInfo.acceptingPlayers)
            {
                return;
            }

            // Open servers send an empty password, and whatever is in the hidden input field is
            // ignored.
            string password = "";
            if (m_serverInfo.passworded)
            {
                password = m_inputField.text;
            }
            CommunityBackendAPI.RequestServerInfo(new GetServerInfoRequest() { id = m_serverInfo.id, password = password }, (string reply) =>
            {
                LandLog.Log("Request Server Info response: " + reply);
                // A reply with exactly one colon is read as host:port. Any other shape, including
                // one with no colon or several, goes to the relay path with the whole reply.
                string[] addressParts = reply.Split(':', StringSplitOptions.None);
                if (addressParts.Length == 2)
                {
                    // The password is kept on ServerConnector before every connect path.
                    ServerConnector.LastPassword = password;
                    string ipString = addressParts[0];
                    ushort port = ushort.Parse(addressParts[1]);
                    IPAddress ipAddress;
                    // A host part that parses as an IP address connects directly. Any other host
                    // part, such as a name, falls back to the relay using the full reply.
                    if (IPAddress.TryParse(ipString, out ipAddress))
                    {
                        ServerConnector.Instance.ConnectToServerIP(ipAddress.ToString(), port, "");
                    }
                    else
                    {
                        ServerConnector.Instance.ConnectToRelayServer(reply);
                    }
                }
                else
                {
                    ServerConnector.LastPassword = password;
                    ServerConnector.Instance.ConnectToRelayServer(reply);
                }
                
            }, (string e) =>
            {
                // A failed lookup is only logged, and the panel stays as it was.
                Debug.LogError("Show ERROR: " + e);
            });
        }
    }
}
