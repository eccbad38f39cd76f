/*
 * Two prefab display layouts, Icon (0) and List (1).
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_PrefabDisplayType
    {
        Icon,
        List
    }
}
