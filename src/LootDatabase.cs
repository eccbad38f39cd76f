using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every item by its loot index; GetDataEntry gives null for an index it does not have. Instance
/// loads the "LootDatabase" resource, or makes an empty database when there is none.
/// </summary>
public class LootDatabase : ScriptableObject
{
    private static LootDatabase instance;

    public Dictionary<int, LootDataEntry> items = new Dictionary<int, LootDataEntry>();

    public static LootDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Extensions.LoadAssetOrCreate<LootDatabase>();
            }
            return instance;
        }
    }

    public bool HasDataEntry(int index)
    {
        return items.ContainsKey(index);
    }

    public LootDataEntry GetDataEntry(int index)
    {
        return items.TryGetValue(index, out LootDataEntry entry) ? entry : null;
    }
}
