/*
 * Two cutting choices, Automatic (0) and Manual (1).
 */
namespace AmplifyImpostors
{
    public enum CutMode
    {
        Automatic,
        Manual
    }
}
