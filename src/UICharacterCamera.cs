using UnityEngine;

/// <summary>
/// The camera that shows the local character in the inventory screen. Initialize switches it on;
/// only the local player's is initialized.
/// </summary>
public class UICharacterCamera : MonoBehaviour
{
    public void Initialize()
    {
        GetComponent<Camera>().enabled = true;
    }
}
