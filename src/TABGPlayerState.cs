/*
 * Byte bit flags where None is 0; Buff | Transcended gives 3.
 */
using System;

[Flags]
public enum TABGPlayerState : byte
{
    None,
    Buff = 1 << 0,
    Transcended = 1 << 1,
}
