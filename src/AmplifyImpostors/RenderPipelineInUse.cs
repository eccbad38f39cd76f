/*
 * Render pipelines with explicit values, None as 0 and Custom as 4.
 */
namespace AmplifyImpostors
{
    public enum RenderPipelineInUse
    {
        None = 0,
        LW = 1,
        HD = 2,
        URP = 3,
        Custom = 4
    }
}
