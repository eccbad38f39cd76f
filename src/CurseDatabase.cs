using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Curses and blessings by index. Instance loads the "CurseDatabase" resource, or makes an
/// empty database when there is none.
/// </summary>
public class CurseDatabase : ScriptableObject
{
    private static CurseDatabase instance;

    public List<CurseDataEntry> curses = new List<CurseDataEntry>();
    public List<CurseDataEntry> blessings = new List<CurseDataEntry>();

    public static CurseDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Extensions.LoadAssetOrCreate<CurseDatabase>();
            }
            return instance;
        }
    }

    public int BlessingCount => blessings.Count;

    public CurseDataEntry GetCurseDataEntry(byte index)
    {
        return curses[index];
    }

    public CurseDataEntry GetBlessingDataEntry(int index)
    {
        return blessings[index];
    }

    /// <summary>
    /// -1 when the curse is not in the database.
    /// </summary>
    public int GetCurseIndex(Curse curse)
    {
        return curses.FindIndex((CurseDataEntry e) => e.curse == curse);
    }

    public int GetBlessingIndex(Curse blessing)
    {
        return blessings.FindIndex((CurseDataEntry e) => e.curse == blessing);
    }
}
