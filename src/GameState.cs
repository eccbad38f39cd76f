/// <summary>
/// Ten byte-sized match states, numbered 0 (WaitingForPlayers) to 9 (VotingOver).
/// </summary>
public enum GameState : byte
{
    WaitingForPlayers,
    CountDown,
    Flying,
    Started,
    Ended,
    OpenDoors,
    RoundOver,
    Intermission,
    Voting,
    VotingOver
}
