/*
 * Three pipeline presets, Legacy, Lightweight and HighDefinition, numbered 0 to 2.
 */
namespace AmplifyImpostors
{
    public enum PresetPipeline
    {
        Legacy,
        Lightweight,
        HighDefinition
    }
}
