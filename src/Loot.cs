/*
 * Serializable pairing of a GameObject with a count that the inspector limits to 1–499.
 */
using System;
using UnityEngine;

[Serializable]
public struct Loot
{
    public GameObject loot;
    [Range(1f, 499f)]
    public int quanitity;
}
