using System;
using UnityEngine;

/// <summary>
/// What a loot spot may spawn: groups of loot (a gun with its ammo, say), each with a weight.
/// GetWeaponToSpawn picks one group at random, one of weight 2 twice as often as one of weight 1;
/// a preset with no groups gives nothing.
/// </summary>
public class LootPreset : ScriptableObject
{
    [Serializable]
    public class LootGroup
    {
        public Loot[] loot = new Loot[0];
        public float weight = 1f;
    }

    public LootGroup[] groups = new LootGroup[0];

    public Loot[] GetWeaponToSpawn()
    {
        float total = 0f;
        foreach (LootGroup group in groups)
        {
            total += group.weight;
        }
        float pick = UnityEngine.Random.value * total;
        foreach (LootGroup group in groups)
        {
            if (pick < group.weight)
            {
                return group.loot;
            }
            pick -= group.weight;
        }
        return groups.Length > 0 ? groups[groups.Length - 1].loot : new Loot[0];
    }
}
