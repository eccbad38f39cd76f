using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which equipped slot the character holds in its hand. Setting CurrentWeapon, even to the slot it
/// already holds, shows the item in that slot and hides the other equipped ones; None holsters
/// them all.
/// </summary>
public class WeaponHandler : MonoBehaviour
{
    private Pickup.EquipSlots m_CurrentWeapon;

    public Pickup.EquipSlots CurrentWeapon
    {
        get
        {
            return m_CurrentWeapon;
        }
        set
        {
            m_CurrentWeapon = value;
            foreach (KeyValuePair<Pickup.EquipSlots, Pickup> equipped in GetComponent<Player>().m_inventory.Equipped)
            {
                equipped.Value.gameObject.SetActive(equipped.Key == value);
            }
        }
    }
}
