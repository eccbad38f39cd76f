namespace MeshExtension
{
    /// <summary>
    /// Home of the mesh extension methods, which LootTAG imports; none of them is used yet.
    /// </summary>
    public static class MeshExtensions
    {
    }
}
