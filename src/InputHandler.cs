using UnityEngine;

/// <summary>
/// The movement keys of the character this client controls, read each frame: the walking
/// directions, sprint (forwards only), crouch, and the direction with x to the right and z
/// forwards. Everything reads as released for other characters, while an interface is open and
/// while the handler is disabled.
/// </summary>
public class InputHandler : MonoBehaviour
{
    public bool isWalkingForward;
    public bool isWalkingBackward;
    public bool isStrafing;
    public bool isSpringting;
    public bool isCrouching;
    public Vector3 inputMovementDirection;

    private HasControl m_HasControl;

    private void Awake()
    {
        m_HasControl = GetComponent<HasControl>();
    }

    private void Update()
    {
        bool active = m_HasControl.hasControl && !Player.IsInterface();
        TABGInput.PlayerActions binds = TABGInput.PlayerActions.Instance;
        float x = Axis(active, binds.m_Right, binds.m_Left);
        float z = Axis(active, binds.m_Forward, binds.m_Backward);
        inputMovementDirection = new Vector3(x, 0f, z).normalized;
        isWalkingForward = z > 0f;
        isWalkingBackward = z < 0f;
        isStrafing = x != 0f;
        isSpringting = isWalkingForward && active && Input.GetKey(binds.m_Sprint);
        isCrouching = active && Input.GetKey(binds.m_Crouch);
    }

    private void OnDisable()
    {
        isWalkingForward = isWalkingBackward = isStrafing = isSpringting = isCrouching = false;
        inputMovementDirection = Vector3.zero;
    }

    private static float Axis(bool active, KeyCode positive, KeyCode negative)
    {
        if (!active)
        {
            return 0f;
        }
        return (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);
    }
}
