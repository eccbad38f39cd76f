using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A player's health, 100 at full whatever the stat mods (the HUD scales it by
/// CharacterStatMods.Health()). Damage that takes it to zero kills the player once and fires
/// deathEvent.
/// </summary>
public class PlayerDeath : MonoBehaviour
{
    public float health = 100f;
    public bool dead;
    public UnityEvent deathEvent = new UnityEvent();

    public void TakeDamage(float damage)
    {
        if (dead)
        {
            return;
        }
        health -= damage;
        if (health <= 0f)
        {
            health = 0f;
            dead = true;
            deathEvent.Invoke();
        }
    }
}
