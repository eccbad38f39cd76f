/*
 * Three impostor shapes, Spherical, Octahedron and HemiOctahedron, numbered 0 to 2.
 */
namespace AmplifyImpostors
{
    public enum ImpostorType
    {
        Spherical,
        Octahedron,
        HemiOctahedron
    }
}
