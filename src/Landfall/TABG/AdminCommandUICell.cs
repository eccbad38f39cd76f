using UnityEngine;
using TMPro;

namespace Landfall.TABG
{
    /// <summary>
    /// Shows one admin command's name and, when Run is called, sends that name to the server
    /// through PhotonServerHandler with no argument. Setup must run first, or m_adminCommand is
    /// null in Run.
    /// </summary>
    public class AdminCommandUICell : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI m_text;

        AdminCommand m_adminCommand;

        public void Setup(AdminCommand adminCommand)
        {
            m_text.text = adminCommand.CommandName;

            m_adminCommand = adminCommand;
        }

        public void Run()
        {
            Landfall.Network.PhotonServerHandler.instance.SendAdminCommand(m_adminCommand.CommandName, null);
        }
    }
}
