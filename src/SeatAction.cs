/// <summary>
/// Two byte-sized seat actions, GetIn (0) and GetOut (1).
/// </summary>
public enum SeatAction : byte
{
    GetIn,
    GetOut
}
