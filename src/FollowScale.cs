/*
 * UpdateMe sets this object's local scale to target's local scale times m, so an m of 2 doubles
 * it.
 */
using UnityEngine;

public class FollowScale : MonoBehaviour
{
    public Transform target;
    public float m = 1f;
    public float lerpSpeed;

    void Start()
    {

    }
    
    public void UpdateMe()
    {
        transform.localScale = target.localScale * (m);
    }
}
