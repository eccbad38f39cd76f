/// <summary>
/// Four byte-sized weapon effects, numbered 0 (Tase) to 3 in declared order.
/// </summary>
public enum WeaponEffect : byte
{
    Tase,
    Skydiving,
    Misc,
    PlayerEffectVector3,
}
