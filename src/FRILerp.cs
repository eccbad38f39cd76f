using System;
using UnityEngine;

/// <summary>
/// Frame rate independent lerp: with useDeltaTime the fraction is 1 - e^(-speed * deltaTime), so
/// the same speed closes the same share of the gap per second at any frame rate. Without it,
/// speed is the fraction itself.
/// </summary>
public static class FRILerp
{
    public static Vector3 Lerp(Vector3 from, Vector3 to, float speed, bool useDeltaTime)
    {
        float t = useDeltaTime ? 1f - MathF.Exp(-speed * Time.deltaTime) : speed;
        return Vector3.Lerp(from, to, t);
    }
}
