/*
 * Seven save actions, numbered 0 (New) to 6 in declared order.
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_SaveOptions
    {
        New,
        Open,
        Save,
        SaveAs,
        ComfirationOverwrite,
        ComfirmationDelete,
        ComfirmationOpen
    }
}
