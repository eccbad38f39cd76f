using UnityEngine;

/// <summary>
/// The Deception colour materials by colour index; an index it does not have gives null. Instance
/// loads the "TABGMaterialDatabase" resource, or makes an empty database when there is none.
/// </summary>
public class TABGMaterialDatabase : ScriptableObject
{
    private static TABGMaterialDatabase instance;

    public Material[] deceptionMaterials = new Material[0];

    public static TABGMaterialDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Extensions.LoadAssetOrCreate<TABGMaterialDatabase>();
            }
            return instance;
        }
    }

    public Material GetDeceptionMaterial(int index)
    {
        return index >= 0 && index < deceptionMaterials.Length ? deceptionMaterials[index] : null;
    }
}
