using Landfall.Network;
using UnityEngine;

/// <summary>
/// Dresses the menu's local character in the saved drip, at start and whenever PlayFab delivers
/// the drip, and shares the gear with the lobby.
/// </summary>
public class DripMenu : MonoBehaviour
{
    [SerializeField] private CharacterGearHandler m_Character;

    /// <summary>
    /// Key actions are added in Start, after PhotonServerConnector.Awake has cleared them.
    /// </summary>
    private void Start()
    {
        PlayFabManager.AddKeyAction(PlayfabKeys.EQUIPED_DRIP_KEY, LoadDrip);
        LoadDrip();
    }

    private void LoadDrip()
    {
        m_Character.RemoveAllGear();
        m_Character.AttachGear(PlayFabManager.ConvertFromDripString(PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY)));
        PhotonServerConnector.Instance.OnAddedGear();
    }
}
