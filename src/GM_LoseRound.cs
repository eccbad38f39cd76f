using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode event: the local team lost the round. The mode's scene hooks its actions to the event.
/// </summary>
public class GM_LoseRound : MonoBehaviour
{
    public static GM_LoseRound instance;

    public UnityEvent onEvent = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void DoLoseRound(string message)
    {
        onEvent.Invoke();
    }
}
