using System;

/// <summary>
/// Flags of a fire message, saying which optional fields follow the ammo type, in this order:
/// direction and rotation, sync index, bullet effect.
/// </summary>
[Flags]
public enum FiringMode : byte
{
    ContainsDirection = 1 << 0,
    WantsToBeSynced = 1 << 1,
    UseBulletEffect = 1 << 2,
}
