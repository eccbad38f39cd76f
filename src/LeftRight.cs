/// <summary>
/// Three side choices, Any (0), Left (1) and Right (2).
/// </summary>
public enum LeftRight
{
    Any,
    Left,
    Right
}
