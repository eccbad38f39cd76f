using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Every clothing item of the game, looked up by index or by PlayFab item id. An entry's index is
/// its position in the list.
/// </summary>
public class GearDatabase : ScriptableObject
{
    private static GearDatabase s_Instance;
    /// <summary>
    /// Made on first use from the list below, not loaded from an asset.
    /// </summary>
    public static GearDatabase Instance => s_Instance ??= CreateInstance<GearDatabase>();

    /// <summary>
    /// GetDataEntry looks entries up by position, so each m_index must stay equal to the entry's
    /// place in this list.
    /// </summary>
    [SerializeField]
    private List<GearDataEntry> m_Items = new List<GearDataEntry>
    {
        new GearDataEntry { itemID = "CLOTHING_BEANIE", m_index = 0, m_displayName = "Beanie", m_gearType = Gear.GearType.Hat },
        new GearDataEntry { itemID = "CLOTHING_SUNGLASSES", m_index = 1, m_displayName = "Sunglasses", m_gearType = Gear.GearType.Glasses },
        new GearDataEntry { itemID = "CLOTHING_HOODIE", m_index = 2, m_displayName = "Hoodie", m_gearType = Gear.GearType.Shirt },
        new GearDataEntry { itemID = "CLOTHING_JEANS", m_index = 3, m_displayName = "Jeans", m_gearType = Gear.GearType.Pants },
        new GearDataEntry { itemID = "CLOTHING_SNEAKERS", m_index = 4, m_displayName = "Sneakers", m_gearType = Gear.GearType.Shoes },
        new GearDataEntry { itemID = "CLOTHING_FOUNDER_CAP", m_index = 5, m_displayName = "Founder Cap", m_gearType = Gear.GearType.Hat, m_pack = PlayerType.TABG_Founders_Pack },
    };

    /// <summary>
    /// Items the player's pack grants, filled by InsertLegalItems.
    /// </summary>
    public List<GearDataEntry> LegalItems { get; } = new List<GearDataEntry>();

    public GearDataEntry GetDataEntry(int index)
    {
        return m_Items[index];
    }

    public bool TryGetGearItemFromItemID(string itemID, out GearDataEntry entry)
    {
        // The first entry with that id wins. An unknown id gives false and a null entry.
        entry = m_Items.Find(e => e.itemID == itemID);
        return entry != null;
    }

    public bool TryGetGearItemFromItemInstance(ItemInstance item, out GearDataEntry entry)
    {
        return TryGetGearItemFromItemID(item.ItemId, out entry);
    }

    public void InsertLegalItems(PlayerType type)
    {
        foreach (GearDataEntry entry in m_Items)
        {
            // Calling again adds no duplicates. Items from earlier calls, even for other pack
            // types, are kept.
            if (entry.m_pack == type && !LegalItems.Contains(entry))
            {
                LegalItems.Add(entry);
            }
        }
    }
}
