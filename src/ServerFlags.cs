/// <summary>
/// Byte-sized server values with explicit numbers: ServerDown 0, IncludeForce 1, IsDamage 2.
/// </summary>
public enum ServerFlags : byte
{
    ServerDown = 0x00,
    IncludeForce = 0x01,

    IsDamage = 0x02,
}
