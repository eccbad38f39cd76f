using UnityEngine;

/// <summary>
/// The healing minigame counts as open while its object is enabled; Player.IsInterface
/// reads the flag to hold back gameplay input.
/// </summary>
public class Minigame_Healing : MonoBehaviour
{
    public static bool isHealing { get; private set; }

    private void OnEnable()
    {
        isHealing = true;
    }

    private void OnDisable()
    {
        isHealing = false;
    }
}
