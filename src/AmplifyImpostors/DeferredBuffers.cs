/*
 * Bit flags with values 1, 2, 4 and 8 that combine; AlbedoAlpha | NormalDepth is 5.
 */
using System;

namespace AmplifyImpostors
{
    [Flags]
    public enum DeferredBuffers
    {
        AlbedoAlpha = 1,
        SpecularSmoothness = 2,
        NormalDepth = 4,
        EmissionOcclusion = 8
    }
}
