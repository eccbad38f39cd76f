using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode event: the local team lost the game. The mode's scene hooks its actions to the event.
/// </summary>
public class GM_LoseGame : MonoBehaviour
{
    public static GM_LoseGame instance;

    public UnityEvent onEvent = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void DoLoseGame(string message)
    {
        onEvent.Invoke();
    }
}
