using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode event: a round's countdown has started. The mode's scene hooks its actions to the event.
/// </summary>
public class GM_RoundStart : MonoBehaviour
{
    public static GM_RoundStart instance;

    public UnityEvent onEvent = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void DoRoundStart(string message)
    {
        onEvent.Invoke();
    }
}
