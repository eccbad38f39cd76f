using System;

/// <summary>
/// Base of the entries the item databases hold, keyed by the PlayFab item id.
/// </summary>
[Serializable]
public class DatabaseEntry
{
    public string itemID;
}
