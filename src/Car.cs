using System;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// A car. Driven by a remote player it takes the pose, input and driving state the server relays.
/// Driven by the local player it sends its own every SEND_INTERVAL seconds. After the local player
/// gets out it stays the local player's for a while and sends temporary updates, so other clients
/// see it roll to a stop. A car nobody drives is frozen.
/// </summary>
public class Car : MonoBehaviour
{
    private const float SEND_INTERVAL = 0.05f;

    public bool DONT_DELETE_ME;
    public Rigidbody mainRig;
    public CarInput input;
    public Vector3 recievedPosition;
    public Quaternion recievedRotation;

    private int m_Index;
    private bool m_LocalDriving;
    private PhotonServerHandler m_TemporaryOwner;
    private float m_TemporaryOwnerTime;
    private float m_SendCounter;

    public CarDrivingState DrivingState { get; private set; }

    public void AssignIndex(int index)
    {
        m_Index = index;
    }

    /// <summary>
    /// Finds this car's part named partName, gives it the health the server has for it and
    /// returns it; null when the car has no such part. The parts take damage from the server only.
    /// </summary>
    public Damagable ApplyNetworkDamagable(byte partIndex, float health, string partName, int carIndex, Action<int, byte, float> onPartDamaged)
    {
        foreach (Damagable part in GetComponentsInChildren<Damagable>())
        {
            if (part.name == partName)
            {
                part.NetworkDamage(health);
                return part;
            }
        }
        return null;
    }

    public void Freeze()
    {
        mainRig.isKinematic = true;
        m_LocalDriving = false;
    }

    public void LocalDrive()
    {
        mainRig.isKinematic = false;
        m_LocalDriving = true;
        m_TemporaryOwner = null;
    }

    public void AssignLocalTemporaryOwner(PhotonServerHandler serverHandler, float time)
    {
        m_LocalDriving = false;
        m_TemporaryOwner = serverHandler;
        m_TemporaryOwnerTime = time;
    }

    public void NetworkUpdate(Vector3 position, Quaternion rotation, Vector3 inputDirection, CarDrivingState state)
    {
        recievedPosition = position;
        recievedRotation = rotation;
        input.inputDirection = inputDirection;
        DrivingState = state;
        mainRig.position = position;
        mainRig.rotation = rotation;
    }

    private void Update()
    {
        if (m_LocalDriving)
        {
            input.inputDirection = Player.localPlayer.input.inputMovementDirection;
            if (TickSend())
            {
                PhotonServerHandler.instance.SendCarUpdate(mainRig.position, mainRig.rotation, input.inputDirection, DrivingState);
            }
        }
        else if (m_TemporaryOwner != null)
        {
            m_TemporaryOwnerTime -= Time.deltaTime;
            if (m_TemporaryOwnerTime <= 0f)
            {
                m_TemporaryOwner = null;
            }
            else if (TickSend())
            {
                m_TemporaryOwner.SendCarTempUpdate(mainRig.position, mainRig.rotation, m_Index);
            }
        }
    }

    private bool TickSend()
    {
        m_SendCounter += Time.deltaTime;
        if (m_SendCounter < SEND_INTERVAL)
        {
            return false;
        }
        m_SendCounter = 0f;
        return true;
    }
}
