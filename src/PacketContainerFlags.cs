using System;

/// <summary>
/// Which optional fields a player entry of a movement packet carries. All is zero: an entry with
/// no bit set is a full entry.
/// </summary>
[Flags]
public enum PacketContainerFlags : byte
{
    All = 0,
    PlayerPosition = 1 << 0,
    PlayerRotation = 1 << 1,
    PlayerDirection = 1 << 2,
    CarPosition = 1 << 3,
    CarRotation = 1 << 4,
    CarInput = 1 << 5,
}
