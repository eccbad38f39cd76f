using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every item set, looked up by the PlayFab id of its bundle.
/// </summary>
public class ItemSetDatabase : ScriptableObject
{
    private static ItemSetDatabase s_Instance;
    private static ItemSetDatabase Instance => s_Instance ??= CreateInstance<ItemSetDatabase>();

    [SerializeField]
    private List<ItemSet> m_Sets = new List<ItemSet>
    {
        new ItemSet { itemID = "SET_STREETWEAR", m_displayName = "Streetwear Set" },
    };

    /// <summary>
    /// Returns null when no set has the id.
    /// </summary>
    public static ItemSet GetSet(string itemID)
    {
        return Instance.m_Sets.Find(s => s.itemID == itemID);
    }
}
