using System.Collections;
using UnityEngine;

/// <summary>
/// An animation done in code: Play turns the object from its local rotation to m_EndRotation
/// (euler angles) over m_Duration seconds, such as a door swinging open.
/// </summary>
public class CodeAnimationTABG : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_EndRotation;
    [SerializeField]
    private float m_Duration = 1f;

    public void Play()
    {
        StartCoroutine(Animate());
    }

    private IEnumerator Animate()
    {
        Quaternion start = transform.localRotation;
        Quaternion end = Quaternion.Euler(m_EndRotation);
        for (float t = 0f; t < m_Duration; t += Time.deltaTime)
        {
            transform.localRotation = Quaternion.Lerp(start, end, t / m_Duration);
            yield return null;
        }
        transform.localRotation = end;
    }
}
