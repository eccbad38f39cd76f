using UnityEngine;

/// <summary>
/// What a remote shot carries: the direction and rotation it was fired with (when the message had
/// them), the projectile sync index (int.MaxValue when none) and the bullet effect.
/// </summary>
public class ShootDirectionWrapper
{
    public readonly bool hasDirection;
    public readonly Vector3 direction;
    public readonly Quaternion rotation;
    public readonly int syncIndex = int.MaxValue;
    public readonly BulletEffectType bulletEffect;

    public ShootDirectionWrapper(BulletEffectType bulletEffect)
    {
        this.bulletEffect = bulletEffect;
    }

    public ShootDirectionWrapper(Vector3 dir, Quaternion rot, int syncIndex, BulletEffectType bulletEffect)
    {
        hasDirection = true;
        direction = dir;
        rotation = rot;
        this.syncIndex = syncIndex;
        this.bulletEffect = bulletEffect;
    }
}
