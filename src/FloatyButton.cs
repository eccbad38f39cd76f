/*
 * Moves a button toward a goal point with a damped spring in unscaled time and draws a line to it.
 * If buttonTarget is set, it is snapped to target and the goal is buttonOffset in its local space.
 * Otherwise the goal is target's position.
 */
using UnityEngine;

public class FloatyButton : MonoBehaviour
{
    public Transform target;
    public Transform buttonTarget;
    public Transform button;
    public Vector3 buttonOffset = Vector3.zero;
    public Vector3 buttonTargetOffset = Vector3.zero;
    Vector3 velocity;
    LineRenderer line;
    float counter;
    public float capY = Mathf.Infinity;
    public float padding = 0.2f;
    public bool isTooHighUp;
    void Start()
    {
        line = GetComponentInChildren<LineRenderer>();
        if (buttonTarget)
        {
            buttonTarget.position = target.position;
            button.position = buttonTarget.TransformPoint(buttonOffset);
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        float delta = Mathf.Clamp(Time.unscaledDeltaTime,0f,0.03f);
        if (buttonTarget)
        {
            buttonTarget.position = target.position;
        }
        Vector3 targetPos = Vector3.zero;
        if (buttonTarget)
        {
            targetPos = buttonTarget.TransformPoint(buttonOffset);
        }
        else
        {
            targetPos = target.position;
        }
        Vector3 pos = transform.root.InverseTransformPoint(targetPos);
        // The goal's height is capped at capY in the root's local space. Once the goal comes
        // within 0.1 of the cap, isTooHighUp is set, and this code never clears it.
        pos.y = Mathf.Clamp(pos.y, -Mathf.Infinity, capY);
        if (pos.y > capY - 0.1f)
        {
            isTooHighUp = true;
        }
        targetPos = transform.root.TransformPoint(pos);
        Vector3 dir = targetPos - button.position;
        // Velocity gains dir times delta, the button moves by 50 times velocity times delta, and
        // 80% of the velocity is then kept, which damps overshoot.
        velocity += dir * delta;
        button.transform.position += velocity * delta * 50f;
        velocity *= 0.8f;
        if (buttonTarget)
        {
            // The line starts padding units from buttonTarget in the direction of the button,
            // shifted by buttonTargetOffset.
            line.SetPosition(0, buttonTarget.position + (button.position - buttonTarget.position).normalized * padding + buttonTargetOffset);
            line.SetPosition(1, button.position);
        }
        counter += delta;
    }
}
