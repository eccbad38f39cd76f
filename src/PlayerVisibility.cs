using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Shows the other lobby members in the menu: one character per member, wearing that member's
/// gear; characters beyond the member count are hidden.
/// </summary>
public class PlayerVisibility : MonoBehaviour
{
    [SerializeField] private CharacterGearHandler[] m_Characters;

    public void MembersUpdated(List<SteamPlayerWrapper> members)
    {
        for (int i = 0; i < m_Characters.Length; i++)
        {
            bool shown = i < members.Count;
            m_Characters[i].gameObject.SetActive(shown);
            if (shown)
            {
                m_Characters[i].RemoveAllGear();
                m_Characters[i].AttachGear(members[i].GearData);
            }
        }
    }
}
