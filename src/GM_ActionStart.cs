using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode event: the round's action has started. The mode's scene hooks its actions to the event.
/// </summary>
public class GM_ActionStart : MonoBehaviour
{
    public static GM_ActionStart instance;

    public UnityEvent onEvent = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void DoActionStart()
    {
        onEvent.Invoke();
    }
}
