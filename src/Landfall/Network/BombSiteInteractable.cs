/*
 * Lets the local player plant a bomb at this site. The prompt depends on whether the local player
 * carries a bomb. Interacting sends a plant request to the server handler and then fires the
 * interaction event.
 */
using Landfall.Network;
using UnityEngine;

namespace Landfall.Network
{
public class BombSiteInteractable : Interactable
{
    string BOMB_PLANT_PROMPT;

    PhotonServerHandler m_ServerHandler;

    public override void Awake()
    {
        // Built once when the object wakes, so it shows whatever key is bound to Interact at that
        // moment.
        BOMB_PLANT_PROMPT = string.Format("PRESS [ {0} ] TO PLANT BOMB", TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact));
    }

    void Start()
    {
        if(m_ServerHandler == null)
        {
            m_ServerHandler = PhotonServerHandler.instance;
        }
    }


    public override string GetPrompt()
    {
        if (Player.localPlayer)
        {
            if (!Player.localPlayer.m_inventory.HasBombInInventory())
            {
                return "Where is the bomb?";
            }
            return BOMB_PLANT_PROMPT;
        }
        return "Where is the bomb?";
    }

    public override void Interact()
    {
        if (Player.localPlayer)
        {
            if (Player.localPlayer.m_inventory.HasBombInInventory())
            {
                LandLog.Log("Planting bomb: ");

                m_ServerHandler.RequestPlantBomb();
            }

            onInteract.Invoke();
        }
    }
}
}
