using UnityEngine;

/// <summary>
/// The canvas that outlives scene loads and carries the message box, so menu and match code can
/// both queue messages. A copy brought in by a later scene load removes itself.
/// </summary>
public class GlobalCanvasSingleton : Singleton<GlobalCanvasSingleton>
{
    public UIMessageBox UIMessageBox;

    private void Awake()
    {
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
}
