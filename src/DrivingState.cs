/*
 * Byte bit flags that combine; InsideCar | Driving is 3, and adding Slow gives 7.
 */
using System;

[Flags]
public enum DrivingState : byte
{
    None,
    InsideCar = 0x01,
    Driving = 0x02,
    Slow = 0x04
}
