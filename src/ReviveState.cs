/// <summary>
/// Three byte-sized revive stages, Start, Stop and Finished, numbered 0 to 2.
/// </summary>
public enum ReviveState : byte
{
    Start,
    Stop,
    Finished
}
