using System;
using UnityEngine;

/// <summary>
/// A parrot, kill particle or music track the player can equip.
/// </summary>
[Serializable]
public class EquipableDataEntry : DatabaseEntry
{
    public EquipableType type;
    public string displayName;
    public Sprite icon;
}
