using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A curse or blessing object. Its database index is what travels over the network; the name,
/// rarity and stat lines are what the feed and tooltips show.
/// </summary>
public class Curse : MonoBehaviour
{
    /// <summary>
    /// Rarity of a spell drop, sent by the server as one byte.
    /// </summary>
    public enum Rarity : byte
    {
        Common,
        Rare,
        Epic,
        Legendary
    }

    public string curseName;
    public CurseList rarity;
    public List<StatDescription> statDescriptions = new List<StatDescription>();
}
