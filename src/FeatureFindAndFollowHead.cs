/*
 * Eases this object toward the parent's head bone plus offset, and finds the head by its child
 * path on first use. Each axis of dirMultipliers blends between staying put (0) and the full
 * target (1). Speed times unscaled frame time sets the lerp fraction used each frame.
 */
using UnityEngine;

public class FeatureFindAndFollowHead : MonoBehaviour
{
    public Vector3 offset;
    public Vector3 dirMultipliers = Vector3.one;
    public float speed;

    private Transform head;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(!head)
        {
            head = transform.parent.Find("Animation/Body(Clone)/Rigidbodies/Head").transform;
		}
        Vector3 target = head.position + offset;
        target.x = Mathf.Lerp(transform.position.x, target.x, dirMultipliers.x);
        target.y = Mathf.Lerp(transform.position.y, target.y, dirMultipliers.y);
        target.z = Mathf.Lerp(transform.position.z, target.z, dirMultipliers.z);
        transform.position = Vector3.Lerp(transform.position, target, speed * Time.unscaledDeltaTime);
    }
}
