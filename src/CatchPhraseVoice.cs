using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A voice for catchphrases: each word it can say, mapped to the sound event that says it.
/// </summary>
[Serializable]
public class CatchPhraseVoice
{
    public string itemID;
    public string DisplayName;
    public Sprite Icon;
    // Free voices are owned by everyone without a PlayFab item.
    public bool free;
    public Dictionary<string, string> AllWords = new Dictionary<string, string>();
}
