/*
 * Five parenting styles, numbered 0 (None) to 4 (RoundRobin) in declared order.
 */
namespace NorneRix.PrefabBrush
{
    public enum PB_ParentingStyle
    {
        None,
        Surface,
        SingleParent,
        ClosestFromList,
        RoundRobin
    }
}
