/*
 * Two channel layouts, RGBA (0) and RGB (1), for texture output.
 */
namespace AmplifyImpostors
{
    public enum TextureChannels
    {
        RGBA,
        RGB
    }
}
