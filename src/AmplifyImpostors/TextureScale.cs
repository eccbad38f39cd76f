/*
 * Texture scales with explicit values 1, 2, 4 and 8, not 0 to 3.
 */
namespace AmplifyImpostors
{
    public enum TextureScale
    {
        Full = 1,
        Half = 2,
        Quarter = 4,
        Eighth = 8
    }
}
