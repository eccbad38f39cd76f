/*
 * Two erase targets, PrefabsInBrush (0) and PrefabsInBounds (1).
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_EraseTypes
    {
        PrefabsInBrush,
        PrefabsInBounds
    }
}
