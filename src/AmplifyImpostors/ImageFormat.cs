/*
 * Three image file formats, numbered 0 to 2 in declared order.
 */
namespace AmplifyImpostors
{
    public enum ImageFormat
    {
        PNG,
        TGA,
        EXR
    }
}
