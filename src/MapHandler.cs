using UnityEngine;

/// <summary>
/// The map. isMiniMap is true while the map is open over the game, which counts as an interface.
/// </summary>
public class MapHandler : MonoBehaviour
{
    public static bool isMiniMap;
}
