using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// A character's items: the equipped pickups by slot, held in the right hand, and the backpack,
/// which counts items by loot index. Weapons are equipped, never put in the backpack.
/// </summary>
public class Inventory
{
    private Player m_Player;
    private readonly Dictionary<int, int> m_Backpack = new Dictionary<int, int>();

    public Dictionary<Pickup.EquipSlots, Pickup> Equipped { get; } = new Dictionary<Pickup.EquipSlots, Pickup>();

    public void Initialize(Player player)
    {
        m_Player = player;
    }

    /// <summary>
    /// Replaces (and destroys) what the slot held. With nothing in hand, the new item is taken in
    /// hand; otherwise the hand keeps what it holds.
    /// </summary>
    public void Equip(Pickup.EquipSlots slot, Pickup pickup)
    {
        if (Equipped.TryGetValue(slot, out Pickup old) && old != pickup)
        {
            Object.Destroy(old.gameObject);
        }
        Equipped[slot] = pickup;
        pickup.GetComponent<Rigidbody>().isKinematic = true;
        pickup.transform.SetParent(m_Player.m_rightHand.transform, false);
        pickup.transform.localPosition = Vector3.zero;
        WeaponHandler weaponHandler = m_Player.m_weaponHandler;
        weaponHandler.CurrentWeapon = weaponHandler.CurrentWeapon == Pickup.EquipSlots.None ? slot : weaponHandler.CurrentWeapon;
    }

    /// <summary>
    /// False for a weapon, which has no place in the backpack.
    /// </summary>
    public bool PickupToBackpack(Pickup pickup, int quantity)
    {
        if (pickup.weaponType == Pickup.WeaponType.Weapon)
        {
            return false;
        }
        m_Backpack[pickup.m_itemIndex] = GetBackpackCount(pickup.m_itemIndex) + quantity;
        return true;
    }

    /// <summary>
    /// With a slot, removes the item equipped there if it has that loot index (and holsters if it
    /// was in hand); with None, takes the quantity out of the backpack.
    /// </summary>
    public void RemoveItem(int itemIndex, int quantity, Pickup.EquipSlots slot)
    {
        if (slot != Pickup.EquipSlots.None)
        {
            if (Equipped.TryGetValue(slot, out Pickup equipped) && equipped.m_itemIndex == itemIndex)
            {
                Equipped.Remove(slot);
                Object.Destroy(equipped.gameObject);
                if (m_Player.m_weaponHandler.CurrentWeapon == slot)
                {
                    m_Player.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.None;
                }
            }
            return;
        }
        int left = GetBackpackCount(itemIndex) - quantity;
        if (left > 0)
        {
            m_Backpack[itemIndex] = left;
        }
        else
        {
            m_Backpack.Remove(itemIndex);
        }
    }

    public int GetCountOfSoulsInInventory()
    {
        return GetBackpackCount(PhotonServerHandler.SOUL_ITEM_INDEX);
    }

    /// <summary>
    /// The bomb counts whether it is in the backpack or equipped.
    /// </summary>
    public bool HasBombInInventory()
    {
        int bomb = PhotonServerHandler.BOMB_ITEM_INDEX;
        foreach (Pickup equipped in Equipped.Values)
        {
            if (equipped.m_itemIndex == bomb)
            {
                return true;
            }
        }
        return GetBackpackCount(bomb) > 0;
    }

    private int GetBackpackCount(int itemIndex)
    {
        return m_Backpack.TryGetValue(itemIndex, out int count) ? count : 0;
    }
}
