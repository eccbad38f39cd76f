using UnityEngine;

public class TABGWeapon : MonoBehaviour
{
    /// <summary>
    /// Where on a weapon an attachment fits.
    /// </summary>
    public enum AttatchSlot
    {
        Scope,
        BarrelAttatchment,
        LaserSight
    }
}
