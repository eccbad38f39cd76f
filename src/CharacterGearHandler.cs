using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gear a character wears, one item per gear type. Gear arrays are (gear index, colour) pairs
/// with one pair per gear type in GearType order; an empty slot is (-1, -1).
/// </summary>
public class CharacterGearHandler : MonoBehaviour
{
    private static readonly int SLOT_COUNT = Enum.GetValues(typeof(Gear.GearType)).Length;

    private readonly int[] m_Gear = EmptyGear();
    private readonly List<GameObject> m_SpawnedGear = new List<GameObject>();

    private static int[] EmptyGear()
    {
        int[] gear = new int[SLOT_COUNT * 2];
        Array.Fill(gear, -1);
        return gear;
    }

    public int[] GetAllGearIndices()
    {
        return (int[])m_Gear.Clone();
    }

    /// <summary>
    /// Puts each item of the pairs into the slot of its gear type, replacing what that slot held;
    /// negative indices are skipped.
    /// </summary>
    public void AttachGear(int[] gear)
    {
        for (int i = 0; i + 1 < gear.Length; i += 2)
        {
            if (gear[i] < 0)
            {
                continue;
            }
            GearDataEntry entry = GearDatabase.Instance.GetDataEntry(gear[i]);
            int slot = (int)entry.m_gearType * 2;
            m_Gear[slot] = gear[i];
            m_Gear[slot + 1] = gear[i + 1];
            if (entry.m_prefab != null)
            {
                m_SpawnedGear.Add(Instantiate(entry.m_prefab, transform));
            }
        }
    }

    public void RemoveAllGear()
    {
        foreach (GameObject spawned in m_SpawnedGear)
        {
            Destroy(spawned);
        }
        m_SpawnedGear.Clear();
        Array.Fill(m_Gear, -1);
    }
}
