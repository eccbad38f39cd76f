using System.Collections;
using UnityEngine;

/// <summary>
/// Plays one of its curves on its transform in unscaled time: the curve value scales the start
/// scale, or moves or rotates from the start by the offset.
/// </summary>
public class CurveAnimation : MonoBehaviour
{
    public CurveAnimationType animationType;
    public AnimationCurve inCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f));
    public AnimationCurve outCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 0f));
    public AnimationCurve boopCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.1f, 1.2f), new Keyframe(0.2f, 1f));
    public Vector3 offset = Vector3.one;
    public float speed = 1f;

    private Vector3 m_StartScale;
    private Vector3 m_StartPosition;
    private Vector3 m_StartRotation;
    private Coroutine m_Playing;

    /// <summary>
    /// Start values are taken once, so every play is relative to the pose at Awake and an
    /// interrupted play does not drift.
    /// </summary>
    private void Awake()
    {
        m_StartScale = transform.localScale;
        m_StartPosition = transform.localPosition;
        m_StartRotation = transform.localRotation.eulerAngles;
    }

    public void PlayIn()
    {
        Play(CurveAnimationUse.In);
    }

    public void PlayOut()
    {
        Play(CurveAnimationUse.Out);
    }

    public void PlayBoop()
    {
        Play(CurveAnimationUse.Boop);
    }

    private void Play(CurveAnimationUse use)
    {
        AnimationCurve curve = use == CurveAnimationUse.In ? inCurve : use == CurveAnimationUse.Out ? outCurve : boopCurve;
        // A new play stops the running one. Until its first step, the transform stays where the
        // old one left it.
        if (m_Playing != null)
        {
            StopCoroutine(m_Playing);
        }
        m_Playing = StartCoroutine(Animate(curve));
    }

    private IEnumerator Animate(AnimationCurve curve)
    {
        // A play lasts until the last key's time: 0.25 s for the default in and out curves at
        // speed 1. A curve with no keys throws here.
        float end = curve.keys[curve.keys.Length - 1].time;
        float t = 0f;
        while (t < end)
        {
            // Unscaled time keeps it running while timeScale is 0. The clamp makes the last step
            // land exactly on the end. Speed 2 halves the duration; speed 0 or below never
            // finishes.
            t = Mathf.Clamp(t + Time.unscaledDeltaTime * speed, 0f, end);
            Apply(curve.Evaluate(t));
            yield return null;
        }
        m_Playing = null;
    }

    private void Apply(float value)
    {
        switch (animationType)
        {
            case CurveAnimationType.Scale:
                transform.localScale = m_StartScale * value;
                break;
            case CurveAnimationType.Position:
            // RectPosition moves localPosition exactly as Position does.
            case CurveAnimationType.RectPosition:
                transform.localPosition = m_StartPosition + offset * value;
                break;
            case CurveAnimationType.Rotation:
                transform.localRotation = Quaternion.Euler(m_StartRotation + offset * value);
                break;
        }
    }
}
