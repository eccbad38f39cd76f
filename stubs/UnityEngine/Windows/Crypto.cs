// Stand-in for Unity's UnityEngine.Windows namespace (Windows-only helpers): src only imports it.
namespace UnityEngine.Windows
{
    public static class Crypto
    {
    }
}
