/// <summary>
/// Eleven byte-sized payload kinds, numbered 0 (None) to 10 (ByteBool).
/// </summary>
public enum SyncProjectileDataType : byte
{
    None,
    Int,
    String,
    Vector3,
    Vector3Vector3,
    Float,
    Bool,
    RigidBody,
    RigidBodyVector3,
    Byte,
    ByteBool,
}
