/// <summary>
/// Three equipable item kinds, Parrot, KillParticle and Music, numbered 0 to 2.
/// </summary>
public enum EquipableType
{
    Parrot,
    KillParticle,
    Music
}
