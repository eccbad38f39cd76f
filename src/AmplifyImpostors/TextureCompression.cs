/*
 * Four compression levels; the declared order None, Normal, High, Low gives 0 to 3.
 */
namespace AmplifyImpostors
{
    public enum TextureCompression
    {
        None,
        Normal,
        High,
        Low
    }
}
