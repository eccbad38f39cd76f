using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Something a character can use in the world. GetPrompt is the text shown while it is in reach;
/// Interact uses it, and onInteract fires for every use.
/// </summary>
public abstract class Interactable : MonoBehaviour
{
    public UnityEvent onInteract = new UnityEvent();

    public virtual void Awake()
    {
    }

    public abstract string GetPrompt();

    public virtual void Interact()
    {
        onInteract.Invoke();
    }
}
