/*
 * Byte bit flags where None is 0; TokyoDrift | Honking gives 3.
 */
using System;

[Flags]
public enum CarDrivingState : byte
{
    None,
    TokyoDrift = 0x01,
    Honking = 0x02
}
