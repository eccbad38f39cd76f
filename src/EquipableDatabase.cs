using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every equipable of the game, looked up by PlayFab item id and type.
/// </summary>
public class EquipableDatabase : ScriptableObject
{
    private static EquipableDatabase s_Instance;
    private static EquipableDatabase Instance => s_Instance ??= CreateInstance<EquipableDatabase>();

    [SerializeField]
    private List<EquipableDataEntry> m_Items = new List<EquipableDataEntry>
    {
        new EquipableDataEntry { itemID = "PARROT_STANDARD", type = EquipableType.Parrot, displayName = "Parrot" },
        new EquipableDataEntry { itemID = "PARROT_GOLDEN", type = EquipableType.Parrot, displayName = "Golden Parrot" },
        new EquipableDataEntry { itemID = "MUSIC_STANDARD", type = EquipableType.Music, displayName = "Standard Music" },
        new EquipableDataEntry { itemID = "MUSIC_DISCO", type = EquipableType.Music, displayName = "Disco Music" },
    };

    /// <summary>
    /// Returns null when no entry of that type has the id.
    /// </summary>
    public static DatabaseEntry GetItem(string itemID, EquipableType type)
    {
        return Instance.m_Items.Find(e => e.itemID == itemID && e.type == type);
    }
}
