/*
 * Five tabs, numbered 0 (About) to 4 (PrefabErase) in declared order.
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_ActiveTab
    {
        About,
        PrefabPaint,
        Settings,
        Saves,
        PrefabErase
    }
}
