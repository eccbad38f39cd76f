namespace Landfall.Network
{
    /// <summary>
    /// Stages of a matchmaking join shown by the waiting overlay; None while nothing is running.
    /// </summary>
    public enum JoinState
    {
        None,
        Searching,
        Created,
        Joined
    }
}
