/*
 * Start picks the hip or the torso of the Player above this object, as targetPart says. Each
 * LateUpdate then copies that part's world position and leaves the rotation unchanged.
 */
using UnityEngine;

public class FollowParentPlayer : MonoBehaviour
{
    public TargetPart targetPart = TargetPart.Hip;
    Transform target;
    public enum TargetPart
    {
        Hip,
        Torso
    }
    void Start()
    {
        if (targetPart == TargetPart.Hip)
        {
            target = GetComponentInParent<Player>().m_hip.transform;
        }
		else
		{
            target = GetComponentInParent<Player>().Torso.transform;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        transform.position = target.position;
    }
}
