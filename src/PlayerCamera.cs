using UnityEngine;

/// <summary>
/// Player camera that stays at its parent's origin unless SetPos moves it for the current frame.
/// </summary>
public class PlayerCamera : MonoBehaviour
{
    public enum PostProfiles
    {
        Default = 0,
        UI = 1
    }

    public PostProfiles targetProfile = PostProfiles.Default;
    
    private Transform mainCam;
    public bool wasMoved;
    internal Vector3 currentPos;
    internal Camera cam;

    private void Start()
    {
        cam = GetComponent<Camera>();
    }

    private void Update()
    {
    }

    /// <summary>
    /// After a SetPos, the frame is skipped once. After that, the offset SetPos stored is taken off
    /// the camera, returning it to its parent's origin, and currentPos resets to zero.
    /// </summary>
    public void LateUpdate()
    {
        if (wasMoved)
        {
            wasMoved = false;
            return;
        }
        if (transform.localPosition != Vector3.zero)
        {
            transform.localPosition -= currentPos;
            currentPos = Vector3.zero;
        }
    }

    /// <summary>
    /// Stores the position in parent space and flags the move so this frame's LateUpdate keeps it.
    /// This needs a parent.
    /// </summary>
    public void SetPos(Vector3 setPos)
    {
        transform.position = setPos;
        currentPos = transform.parent.InverseTransformPoint(setPos);
        wasMoved = true;
    }

    public void SetDefaultPost()
    {
        targetProfile = PostProfiles.Default;
    }
    public void SetUIPost()
    {
        targetProfile = PostProfiles.UI;
    }
}
