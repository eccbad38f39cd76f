using UnityEngine;

/// <summary>
/// The player colours by index; an index it does not have gives white. Instance loads the
/// "TABGColourDatabase" resource, or makes an empty database when there is none.
/// </summary>
public class TABGColourDatabase : ScriptableObject
{
    private static TABGColourDatabase instance;

    public Color[] colours = new Color[0];

    public static TABGColourDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Extensions.LoadAssetOrCreate<TABGColourDatabase>();
            }
            return instance;
        }
    }

    public Color GetColourByIndex(int index)
    {
        return index >= 0 && index < colours.Length ? colours[index] : Color.white;
    }
}
