using UnityEngine;

/// <summary>
/// Marks a pickup as a weapon attachment and names the point it fits.
/// </summary>
public class WeaponAttatchment : MonoBehaviour
{
    public TABGWeapon.AttatchSlot m_attatchSlot;
}
