/*
 * Two prefab data kinds, Prefab (0) and PrefabData (1).
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_PrefabDataType
    {
        Prefab,
        PrefabData
    }
}
