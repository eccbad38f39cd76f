/// <summary>
/// Three byte-sized bullet effects, numbered 0 (Nothing) to 2 (BadBeat).
/// </summary>
public enum BulletEffectType : byte
{
    Nothing,
    GoodBeat,
    BadBeat,
}
