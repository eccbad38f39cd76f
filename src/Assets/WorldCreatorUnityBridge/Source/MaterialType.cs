/*
 * Six material kinds, numbered 0 (Standard) to 5 (Custom) in declared order.
 */
namespace Assets.WorldCreatorUnityBridge.Source
{
    public enum MaterialType
    {
        Standard,
        Specular,
        Diffuse,
        HDRP,
        LWRP,
        Custom
    }
}
