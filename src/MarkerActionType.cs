/// <summary>
/// Second byte of a marker packet.
/// </summary>
public enum MarkerActionType : byte
{
    Add,
    Remove
}
