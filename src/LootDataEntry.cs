using System;
using UnityEngine;

/// <summary>
/// One loot database row: the item's prefab, and the Pickup on it.
/// </summary>
[Serializable]
public class LootDataEntry
{
    public GameObject prefab;

    public Pickup pickup => prefab.GetComponent<Pickup>();
}
