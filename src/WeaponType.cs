/// <summary>
/// Two byte-sized weapon kinds, Gun (0) and Melee (1).
/// </summary>
public enum WeaponType : byte
{
    Gun,
    Melee,
}
