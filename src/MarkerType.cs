/// <summary>
/// A marker stays until removed; a ping fades on its own.
/// </summary>
public enum MarkerType : byte
{
    Marker,
    Ping
}
