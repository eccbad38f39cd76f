using UnityEngine;

/// <summary>
/// A gun pickup's firing part. m_ammoType is the pickup prefab of the ammo it takes.
/// </summary>
public class Gun : MonoBehaviour
{
    public GameObject m_ammoType;
}
