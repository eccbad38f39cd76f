// Stand-in for Unity's UnityEngine.Rendering namespace (rendering): src only imports it.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
