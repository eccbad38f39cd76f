using UnityEngine;

/// <summary>
/// The scenes a Brawl match can be played in, by index.
/// </summary>
public class BrawlSceneDatabase : ScriptableObject
{
    private static BrawlSceneDatabase s_Instance;
    public static BrawlSceneDatabase Instance => s_Instance ??= CreateInstance<BrawlSceneDatabase>();

    [SerializeField]
    private string[] m_Scenes = { "Brawl_Network" };

    public string GetSceneFromIndex(int index)
    {
        return m_Scenes[index];
    }
}
