namespace Landfall.PerfSystem
{
    /// <summary>
    /// Home of the performance settings, which ServerCommander imports; none of them is used yet.
    /// </summary>
    public static class PerfSystemSettings
    {
    }
}
