using UnityEngine;

/// <summary>
/// An item lying in the world or held by a character. m_itemIndex is its loot database index and
/// NetworkIndex the server's id of this one item.
/// </summary>
public class Pickup : MonoBehaviour
{
    /// <summary>
    /// Where a character keeps an equipped item: five weapon slots and the throwable slot. None is
    /// no slot; when equipping it means the first free weapon slot.
    /// </summary>
    public enum EquipSlots
    {
        None,
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Throwable,
    }

    /// <summary>
    /// Weapons and throwables are equipped; the other kinds go to the backpack.
    /// </summary>
    public enum WeaponType
    {
        Weapon,
        Throwable,
        Ammo,
        WeaponAttatchment,
    }

    public int m_itemIndex;
    public int m_quanitity = 1;
    public string itemName;
    public string itemType;
    public Sprite icon;
    public WeaponType weaponType;
    public bool NetworkSyncThis;

    [SerializeField]
    private FollowTransformWithOffset m_Strip;

    public int NetworkIndex { get; private set; }

    public Gun Gun => GetComponent<Gun>();

    public void InitNetworkIndex(int index)
    {
        NetworkIndex = index;
    }

    /// <summary>
    /// Puts the pickup's strip marker over it; the strip follows the pickup and goes with it.
    /// Pickups without a strip prefab get none.
    /// </summary>
    public void SpawnStrip()
    {
        if (m_Strip == null)
        {
            return;
        }
        FollowTransformWithOffset strip = Instantiate(m_Strip, transform.position + m_Strip.m_worldOffset, Quaternion.identity);
        strip.m_target = this;
    }
}
