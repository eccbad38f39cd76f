/// <summary>
/// Five byte-sized game modes, numbered 0 (BattleRoyale) to 4 (Deception).
/// </summary>
public enum GameMode : byte
{
    BattleRoyale,
    Brawl,
    Test,
    Bomb,
    Deception,
}
