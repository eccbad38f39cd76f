using UnityEngine;

/// <summary>
/// Explode sets off the explosion effect at the object's position.
/// </summary>
public class Explosion : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Effect;

    public void Explode()
    {
        Instantiate(m_Effect, transform.position, Quaternion.identity);
    }
}
