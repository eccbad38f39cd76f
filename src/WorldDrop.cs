using System;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// A spell drop box, known to the server by NetworkIndex. Using it asks the server to open it; it
/// opens when the server says so, and its loot is laid out around it.
/// </summary>
public class WorldDrop : Interactable
{
    private const float LOOT_SPREAD = 1.5f;

    private PhotonServerHandler m_ServerHandler;

    public int NetworkIndex { get; private set; }

    public Curse.Rarity Rarity { get; private set; }

    public bool IsOpen { get; private set; }

    public void InitIndex(int index, PhotonServerHandler serverHandler)
    {
        NetworkIndex = index;
        m_ServerHandler = serverHandler;
    }

    public void Init(Curse.Rarity rarity)
    {
        Rarity = rarity;
    }

    public override string GetPrompt()
    {
        if (IsOpen)
        {
            return string.Empty;
        }
        string key = TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact);
        return "PRESS [ " + key + " ] TO OPEN " + Rarity.ToString().ToUpper() + " DROP";
    }

    public override void Interact()
    {
        if (IsOpen)
        {
            return;
        }
        m_ServerHandler.RequestClickInteract(this);
        base.Interact();
    }

    public void RecieveAndDoOpen()
    {
        IsOpen = true;
    }

    /// <summary>
    /// Where item index of count items lands: evenly round a circle one unit above the box, or
    /// right above it when there is at most one item.
    /// </summary>
    public Vector3 GetSpawnPos(int index, int count)
    {
        Vector3 center = transform.position + Vector3.up;
        if (count <= 1)
        {
            return center;
        }
        float angle = 2f * MathF.PI * index / count;
        return center + new Vector3(MathF.Cos(angle), 0f, MathF.Sin(angle)) * LOOT_SPREAD;
    }
}
