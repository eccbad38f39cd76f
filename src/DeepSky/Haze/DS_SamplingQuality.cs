/*
 * Four sampling quality levels, x4 to x32, numbered 0 to 3.
 */
namespace DeepSky.Haze
{
    public enum DS_SamplingQuality
    {
        x4,
        x8,
        x16,
        x32
    }
}
