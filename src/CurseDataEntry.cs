using System;

/// <summary>
/// One row of the curse database; its position in the list is the curse's network index.
/// </summary>
[Serializable]
public class CurseDataEntry
{
    public Curse curse;
}
