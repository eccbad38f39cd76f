/*
 * Lets the player join a server by typing an address or a join code. Start gets the shared
 * ServerConnector, tells it the main menu is showing, checks the inspector references, fills in
 * the loopback address and wires up the two buttons. A direct join checks the text, splits off an
 * optional port (7777 when there is none) and connects by IP. A join code goes to the relay
 * connection unchanged.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Landfall.Network;
using System.Net;

public class EnetServerConnectorUI : MonoBehaviour
{
    [SerializeField] private TMP_InputField m_IPInput;
    [SerializeField] private TMP_InputField m_JoinCodeInput;
    [SerializeField] private Button m_JoinButon;
    [SerializeField] private Button m_JoinCodeButon;

    private ServerConnector m_ServerConnector;
    // Start is called before the first frame update
    private void Start()
    {
        m_ServerConnector = ServerConnector.Instance;
        m_ServerConnector.OnMainMenu();

        // Returning here skips InitListeners, so neither button responds if one of these two
        // references is missing.
        if (m_IPInput == null)
        {
            LandLog.LogError("IP Field is not assigned");
            return;
        }

        if (m_JoinButon == null)
        {
            LandLog.LogError("Join Button is not assigned");
            return;
        }

        m_IPInput.text = "127.0.0.1";
        InitListeners();
    }

    private void InitListeners()
    {
        m_JoinButon.onClick.AddListener(OnJoinClicked);
        m_JoinCodeButon.onClick.AddListener(OnJoinCodeClicked);
    }

    /// <summary>
    /// Accepts "host" or "host:port" and validates the host and the port. IPv6 text has several
    /// colons, so it is parsed whole.
    /// </summary>
    private bool CheckForValidIP()
    {
        string ipAddress = m_IPInput.text;
        string [] ipPort = m_IPInput.text.Split(":");
        if (ipPort.Length == 2)
        {
            ipAddress = ipPort[0];
            // A port that is not a number, or is above 65535, fails ushort parsing and rejects the
            // whole input.
            if (!ushort.TryParse(ipPort[1], out ushort _))
                return false;
        }

        return IPAddress.TryParse(ipAddress, out IPAddress _);
    }

    private void OnJoinClicked()
    {
        if (!CheckForValidIP())
        {
            LandLog.LogError("Enter Valid IP!");
            return;
        }

        string ipAddress = m_IPInput.text;
        ushort port = 7777;

        // This repeats the split done in CheckForValidIP, so ushort.Parse is only reached with a
        // port that already parsed there.
        string[] ipPort = m_IPInput.text.Split(":");
        if (ipPort.Length == 2)
        {
            ipAddress = ipPort[0];
            port = ushort.Parse(ipPort[1]);
        }

        m_ServerConnector.ConnectToServerIP(ipAddress, port, "");
    }

    private void OnJoinCodeClicked()
    {
        m_ServerConnector.ConnectToRelayServer(m_JoinCodeInput.text);
    }

}
