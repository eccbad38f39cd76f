using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode event: the local team won the game. The mode's scene hooks its actions to the event.
/// </summary>
public class GM_WinGame : MonoBehaviour
{
    public static GM_WinGame instance;

    public UnityEvent onEvent = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void DoWinGame(string message)
    {
        onEvent.Invoke();
    }
}
