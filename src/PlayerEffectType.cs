/// <summary>
/// Seven byte-sized player effects, numbered 0 (MovementSlow) to 6 (PullPlayer).
/// </summary>
public enum PlayerEffectType : byte
{
    MovementSlow,
    Fire,
    Storm,
    Poison,
    AssassinPoison,
    Hover,
    PullPlayer
}
