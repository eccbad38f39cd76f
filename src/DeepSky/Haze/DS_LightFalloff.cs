/*
 * Two light falloff modes, Unity (0) and Quadratic (1).
 */
namespace DeepSky.Haze
{
    public enum DS_LightFalloff
    {
        Unity,
        Quadratic
    }
}
