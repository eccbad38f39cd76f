/// <summary>
/// Four byte-sized round-ending causes, numbered 0 (TimeOut) to 3 (BombDefused).
/// </summary>
public enum RoundOverCause : byte
{
    TimeOut,
    Kill,
    BombExploded,
    BombDefused
}
