/// <summary>
/// Six byte-sized event kinds, numbered 0 (None) to 5 (StartGameButton).
/// </summary>
public enum DeceptionGameModeTypes : byte
{
    None,
    TaskCompleted,
    VoteCast,
    EmergencyMeetingCalled,
    ReportDeadBody,
    StartGameButton
}
