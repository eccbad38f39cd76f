using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode event: the local team won the round. The mode's scene hooks its actions to the event.
/// </summary>
public class GM_WinRound : MonoBehaviour
{
    public static GM_WinRound instance;

    public UnityEvent onEvent = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void DoWinRound(string message)
    {
        onEvent.Invoke();
    }
}
