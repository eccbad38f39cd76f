using System;
using UnityEngine;

/// <summary>
/// One car database row: the car prefab and its index.
/// </summary>
[Serializable]
public class CarDataEntry : DatabaseEntry
{
    public GameObject prefab;
    public int Index;
}
