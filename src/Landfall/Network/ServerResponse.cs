namespace Landfall.Network
{
    // The first byte of a RoomInitRequestResponse. The reader skips one leading zero byte, so the
    // values start at 1.
    public enum ServerResponse : byte
    {
        Accepted = 1,
        SquadDontFit
    }
}
