using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match modifiers the loot presets can run under. GetMatchModifier finds the one with that
/// Index, or null. Instance loads the "TABGLootPresetDatabase" resource, or makes an empty
/// database when there is none.
/// </summary>
public class TABGLootPresetDatabase : ScriptableObject
{
    private static TABGLootPresetDatabase instance;

    public List<MatchModifier> matchModifiers = new List<MatchModifier>();

    public static TABGLootPresetDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Extensions.LoadAssetOrCreate<TABGLootPresetDatabase>();
            }
            return instance;
        }
    }

    public MatchModifier GetMatchModifier(int index)
    {
        return matchModifiers.Find((MatchModifier m) => m.Index == index);
    }
}
