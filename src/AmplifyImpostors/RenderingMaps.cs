/*
 * Two choices for the maps, Standard (0) and Custom (1).
 */
namespace AmplifyImpostors
{
    public enum RenderingMaps
    {
        Standard,
        Custom
    }
}
