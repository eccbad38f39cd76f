/// <summary>
/// Two hit results, CanContinue (0) and MustReturn (1), for a caller.
/// </summary>
public enum HitEffect
{
    CanContinue,
    MustReturn
}
