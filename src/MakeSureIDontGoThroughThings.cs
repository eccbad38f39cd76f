using UnityEngine;

/// <summary>
/// Keeps where its body part was at the end of the last frame, the start of the path the engine
/// checks for passing through geometry. ResetMe forgets it after a teleport, so the jump is not
/// taken for movement.
/// </summary>
public class MakeSureIDontGoThroughThings : MonoBehaviour
{
    public Vector3 LastPosition { get; private set; }

    private void Start()
    {
        ResetMe();
    }

    private void LateUpdate()
    {
        LastPosition = transform.position;
    }

    public void ResetMe()
    {
        LastPosition = transform.position;
    }
}
