using System;
using UnityEngine;

/// <summary>
/// One clothing item: its index is what gear arrays and the server carry, the item id is what
/// PlayFab and drip strings carry.
/// </summary>
[Serializable]
public class GearDataEntry : DatabaseEntry
{
    public int m_index;
    public string m_displayName;
    public Gear.GearType m_gearType;
    public Sprite m_icon;
    public GameObject m_prefab;
    // The pack that grants this item to its owners; TABG_UNDEFINED for items bought on their own.
    public PlayerType m_pack = PlayerType.TABG_UNDEFINED;
}
