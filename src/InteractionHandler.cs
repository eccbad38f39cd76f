using System.Collections;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Picks items up for a character. An unconfirmed pickup only asks the server for it; once the
/// server confirms, weapons go into their slot (None is the first free weapon slot, else the slot
/// in hand), throwables into the throwable slot, and everything else into the backpack, leaving
/// the world. m_throwingMask holds the bits of the layers thrown items land on.
/// </summary>
public class InteractionHandler : MonoBehaviour
{
    /// <summary>
    /// Full takes the whole stack.
    /// </summary>
    public enum PickupMode
    {
        Full,
    }

    public int m_throwingMask;

    public void PickUp(Pickup pickup, bool confirmed, Pickup.EquipSlots slot, PickupMode mode)
    {
        if (!confirmed)
        {
            PhotonServerHandler.instance.ClientRequestPickUp(pickup, (byte)slot);
            return;
        }
        Player player = GetComponent<Player>();
        switch (pickup.weaponType)
        {
            case Pickup.WeaponType.Throwable:
                player.m_inventory.Equip(Pickup.EquipSlots.Throwable, pickup);
                break;
            case Pickup.WeaponType.Weapon:
                player.m_inventory.Equip(slot == Pickup.EquipSlots.None ? GetWeaponSlot(player) : slot, pickup);
                break;
            default:
                player.m_inventory.PickupToBackpack(pickup, pickup.m_quanitity);
                Destroy(pickup.gameObject);
                break;
        }
    }

    /// <summary>
    /// Picks up a server-given item after the given number of frames, once a new body is set up.
    /// </summary>
    public void NetworkPickUpWIthDelay(int frames, Pickup pickup)
    {
        StartCoroutine(PickUpAfter(frames, pickup));
    }

    private IEnumerator PickUpAfter(int frames, Pickup pickup)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        PickUp(pickup, true, Pickup.EquipSlots.None, PickupMode.Full);
    }

    private static Pickup.EquipSlots GetWeaponSlot(Player player)
    {
        for (Pickup.EquipSlots slot = Pickup.EquipSlots.Slot1; slot <= Pickup.EquipSlots.Slot5; slot++)
        {
            if (!player.m_inventory.Equipped.ContainsKey(slot))
            {
                return slot;
            }
        }
        Pickup.EquipSlots inHand = player.m_weaponHandler.CurrentWeapon;
        return inHand == Pickup.EquipSlots.None || inHand == Pickup.EquipSlots.Throwable ? Pickup.EquipSlots.Slot1 : inHand;
    }
}
