using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cars by index. An unknown index gets an entry whose Index is int.MinValue and which has no
/// prefab. Instance loads the "CarDatabase" resource, or makes an empty database when there is
/// none.
/// </summary>
public class CarDatabase : ScriptableObject
{
    private static CarDatabase instance;
    private static readonly CarDataEntry s_Missing = new CarDataEntry { Index = int.MinValue };

    public Dictionary<int, CarDataEntry> items = new Dictionary<int, CarDataEntry>();

    public static CarDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Extensions.LoadAssetOrCreate<CarDatabase>();
            }
            return instance;
        }
    }

    public CarDataEntry GetDataEntry(int index)
    {
        return items.TryGetValue(index, out CarDataEntry entry) ? entry : s_Missing;
    }
}
