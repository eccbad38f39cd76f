/*
 * Bit flags from 1 to 32 that combine; NameSuffix | FileFormat gives 34, so each override is
 * tested by its own bit.
 */
using System;

namespace AmplifyImpostors
{
    [Flags]
    public enum OverrideMask
    {
        OutputToggle = 1,
        NameSuffix = 2,
        RelativeScale = 4,
        ColorSpace = 8,
        QualityCompression = 16,
        FileFormat = 32
    }
}
