/*
 * Two folder choices, RelativeToPrefab (0) and Global (1).
 */
namespace AmplifyImpostors
{
    public enum FolderMode
    {
        RelativeToPrefab,
        Global
    }
}
