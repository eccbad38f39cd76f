using System;
using UnityEngine;

/// <summary>
/// The shrinking ring. It starts at ringSizes[0] around its own position. Each new state from the
/// server names the next circle; once moving, the ring goes from its circle to the next in
/// baseTime / ringSpeeds[state] seconds. The local player outside it takes m_DamagePerSecond,
/// and a death by the ring is reported through the ring death actions.
/// </summary>
public class TheRing : MonoBehaviour
{
    public float[] ringSizes;
    public float[] ringSpeeds;

    [SerializeField] private float m_DamagePerSecond = 5f;

    private float m_BaseTime;
    private byte m_State;
    private bool m_Moving;
    private float m_TimeTravelled;
    private Vector3 m_StartCenter;
    private Vector3 m_TargetCenter;
    private float m_StartSize;
    private float m_TargetSize;
    private Action m_OnRingDeath;

    private Vector3 m_Center;
    private float m_Size;

    /// <summary>
    /// Called once at spawn, after the sizes and speeds are set. With no ring states the ring
    /// never closes: it is endless and hurts no one.
    /// </summary>
    public void SetBaseTime(float baseTime)
    {
        m_BaseTime = baseTime;
        m_Center = m_StartCenter = m_TargetCenter = transform.position;
        m_Size = m_StartSize = m_TargetSize = ringSizes.Length > 0 ? ringSizes[0] : float.PositiveInfinity;
        ApplyCircle();
    }

    public void AddOnRingDeathAction(Action action)
    {
        m_OnRingDeath += action;
    }

    /// <summary>
    /// Sets the next circle; the ring waits where it is until StartMoving.
    /// </summary>
    public void SyncRing(byte state, Vector3 pos, float size)
    {
        m_State = state;
        m_StartCenter = m_Center;
        m_StartSize = m_Size;
        m_TargetCenter = pos;
        m_TargetSize = size;
        m_TimeTravelled = 0f;
        m_Moving = false;
    }

    public void StartMoving()
    {
        m_Moving = true;
    }

    /// <summary>
    /// Puts the ring where the server says it is after timeTravelled seconds of moving.
    /// </summary>
    public void SyncTime(float timeTravelled)
    {
        m_TimeTravelled = timeTravelled;
        m_Moving = true;
        Move(0f);
    }

    private void Update()
    {
        if (m_Moving)
        {
            Move(Time.deltaTime);
        }
        DamageLocalPlayer();
    }

    private void Move(float deltaTime)
    {
        m_TimeTravelled += deltaTime;
        float progress = Mathf.Clamp(m_TimeTravelled * ringSpeeds[m_State] / m_BaseTime, 0f, 1f);
        m_Center = Vector3.Lerp(m_StartCenter, m_TargetCenter, progress);
        m_Size = Mathf.Lerp(m_StartSize, m_TargetSize, progress);
        if (progress >= 1f)
        {
            m_Moving = false;
        }
        ApplyCircle();
    }

    private void ApplyCircle()
    {
        transform.position = m_Center;
        transform.localScale = new Vector3(m_Size, transform.localScale.y, m_Size);
    }

    private bool IsInside(Vector3 position)
    {
        Vector3 flat = position - m_Center;
        flat.y = 0f;
        return Vector3.Distance(flat, Vector3.zero) <= m_Size * 0.5f;
    }

    private void DamageLocalPlayer()
    {
        Player player = Player.localPlayer;
        if (player == null || player.m_playerDeath.dead || IsInside(player.m_hip.transform.position))
        {
            return;
        }
        player.m_playerDeath.TakeDamage(m_DamagePerSecond * Time.deltaTime);
        if (player.m_playerDeath.dead)
        {
            m_OnRingDeath?.Invoke();
        }
    }
}
