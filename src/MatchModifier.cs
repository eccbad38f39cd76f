using System;
using UnityEngine;

/// <summary>
/// What makes a round special, as its banner shows it. Index 0 is the ordinary round.
/// </summary>
[Serializable]
public class MatchModifier
{
    public int Index;
    public string ModifierTitle;
    public string ModifierDescription;
    public Sprite Icon;
}
