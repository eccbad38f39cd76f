using UnityEngine;

/// <summary>
/// The buy menu counts as open while its object is enabled; Player.IsInterface
/// reads the flag to hold back gameplay input.
/// </summary>
public class CA_BuyMenu : MonoBehaviour
{
    public static bool IsOpen { get; private set; }

    private void OnEnable()
    {
        IsOpen = true;
    }

    private void OnDisable()
    {
        IsOpen = false;
    }
}
