using System;
using UnityEngine;

/// <summary>
/// A bundle of items sold together, with the preview shown on its featured store tile.
/// </summary>
[Serializable]
public class ItemSet
{
    public string itemID;
    public string m_displayName;
    public Sprite icon;
    public GameObject featuredStorePrefab;
}
