using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Health of a damageable part such as a car part. The network sets the new health; the first
/// time it reaches zero the part is dead and deathEvent fires.
/// </summary>
public class Damagable : MonoBehaviour
{
    public float currentHealth = 100f;
    public bool dead;
    public UnityEvent deathEvent = new UnityEvent();

    public void NetworkDamage(float newHealth)
    {
        currentHealth = newHealth;
        if (currentHealth <= 0f && !dead)
        {
            dead = true;
            deathEvent.Invoke();
        }
    }
}
