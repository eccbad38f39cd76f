/*
 * Seven LOD replacement choices, numbered 0 (DoNothing) to 6 (InsertAfter) in declared order.
 */
namespace AmplifyImpostors
{
    public enum LODReplacement
    {
        DoNothing,
        ReplaceCulled,
        ReplaceLast,
        ReplaceAllExceptFirst,
        ReplaceSpecific,
        ReplaceAfterSpecific,
        InsertAfter
    }
}
