namespace Landfall.Network
{
    /// <summary>
    /// Why joining a match failed; None is zero, so a default value reports an unknown error.
    /// </summary>
    public enum ConnectionError
    {
        None,
        Master,
        RoomJoin,
        ServerBusy,
        CantFindPrivateMatch,
        NoCode
    }
}
