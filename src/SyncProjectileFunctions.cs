/// <summary>
/// Six byte-sized function kinds, numbered 0 (Int) to 5 (RigidBody).
/// </summary>
public enum SyncProjectileFunctions : byte
{
    Int,
    String,
    Vector3,
    Float,
    Bool,
    RigidBody
}
