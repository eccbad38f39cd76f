/*
 * Two ways to apply a save, Set (0) and Multiply (1).
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_SaveApplicationType
    {
        Set,
        Multiply
    }
}
