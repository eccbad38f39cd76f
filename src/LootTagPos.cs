using UnityEngine;

/// <summary>
/// Marks a place where loot was laid out; FixLoot puts it where a LootTAG was.
/// </summary>
public class LootTagPos : MonoBehaviour
{
}
