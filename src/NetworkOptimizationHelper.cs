using System;
using UnityEngine;

/// <summary>
/// Packs rotations and directions for the wire. A rotation starts with an identifier byte. 0 to 3
/// name its largest component, which is left out: 6 bytes follow with the other three, in x, y, z,
/// w order, as Int16 scaled so that ±1/√2 is ±32767 (the left-out one is made positive). 4 to 7
/// stand for the rotation whose component (identifier - 4) is 1 and the others 0, such as the
/// identity (7); nothing follows. A direction is 3 bytes, one per axis, -1..1 mapped onto 0..254.
/// </summary>
public static class NetworkOptimizationHelper
{
    private const float QUATERNION_SCALE = 32767f * 1.41421356f;

    public static byte[] OptimizeQuaternion(Quaternion rotation)
    {
        float[] c = { rotation.x, rotation.y, rotation.z, rotation.w };
        int largest = 0;
        for (int i = 1; i < 4; i++)
        {
            if (Math.Abs(c[i]) > Math.Abs(c[largest]))
            {
                largest = i;
            }
        }
        float sign = c[largest] < 0f ? -1f : 1f;
        byte[] data = new byte[7];
        data[0] = (byte)largest;
        bool allZero = true;
        for (int i = 0, offset = 1; i < 4; i++)
        {
            if (i == largest)
            {
                continue;
            }
            short packed = (short)Math.Clamp(MathF.Round(c[i] * sign * QUATERNION_SCALE), short.MinValue + 1, short.MaxValue);
            allZero &= packed == 0;
            BitConverter.GetBytes(packed).CopyTo(data, offset);
            offset += 2;
        }
        return allZero ? new byte[] { (byte)(4 + largest) } : data;
    }

    public static Quaternion ConstructQuaternion(byte identifier)
    {
        float[] c = new float[4];
        c[identifier - 4] = 1f;
        return new Quaternion(c[0], c[1], c[2], c[3]);
    }

    public static Quaternion ConstructQuaternion(byte identifier, byte[] data)
    {
        float[] c = new float[4];
        float sum = 0f;
        for (int i = 0, offset = 0; i < 4; i++)
        {
            if (i == identifier)
            {
                continue;
            }
            c[i] = BitConverter.ToInt16(data, offset) / QUATERNION_SCALE;
            sum += c[i] * c[i];
            offset += 2;
        }
        c[identifier] = MathF.Sqrt(Math.Max(0f, 1f - sum));
        return new Quaternion(c[0], c[1], c[2], c[3]);
    }

    public static byte[] OptimizeDirection(Vector3 direction)
    {
        return new byte[] { PackAxis(direction.x), PackAxis(direction.y), PackAxis(direction.z) };
    }

    public static Vector3 ConstructDirection(byte[] data)
    {
        return new Vector3(UnpackAxis(data[0]), UnpackAxis(data[1]), UnpackAxis(data[2]));
    }

    private static byte PackAxis(float value)
    {
        return (byte)MathF.Round(Math.Clamp(value, -1f, 1f) * 127f + 127f);
    }

    private static float UnpackAxis(byte value)
    {
        return (value - 127) / 127f;
    }
}
