using UnityEngine;

/// <summary>
/// The screen that locks a player out (after death in Brawl). IS_ACTIVE is true while one
/// exists.
/// </summary>
public class UILockedOutScreen : MonoBehaviour
{
    public enum LockedDoorMode
    {
        Death
    }

    public static bool IS_ACTIVE;

    private void Awake()
    {
        IS_ACTIVE = true;
    }

    private void OnDestroy()
    {
        IS_ACTIVE = false;
    }
}
