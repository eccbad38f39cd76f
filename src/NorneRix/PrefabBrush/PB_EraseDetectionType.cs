/*
 * Two erase detection methods, Collision (0) and Distance (1).
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_EraseDetectionType
    {
        Collision,
        Distance
    }
}
