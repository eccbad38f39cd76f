/*
 * Holds an owner index with its root transform and player client, and works out once, at
 * construction, whether the index matches the local player's. The default owner is 255 with
 * nothing else set, and IsMine is false.
 */
using Landfall.Network;
using UnityEngine;

public class InternalNetworkOwner
{
    private bool isMine;
    public TABGPlayerClient OwnerPlayer { get; private set; }
    public byte OwnerID { get; private set; }

    public Transform OwnerRoot { get; private set; }

    public InternalNetworkOwner()
    {
        OwnerID = 255;
    }

    public InternalNetworkOwner(InternalNetworkOwner owner)
    {
        OwnerID = owner.OwnerID;
        OwnerRoot = owner.OwnerRoot;
        OwnerPlayer = owner.OwnerPlayer;

        isMine = OwnerID == PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
    }

    public InternalNetworkOwner(byte owner, Transform ownerRoot = null)
    {
        OwnerID = owner;
        OwnerRoot = ownerRoot;

        if (ownerRoot != null)
        {
            // Expects a NetworkPlayer on the root. The owner player stays null when no root is
            // given.
            OwnerPlayer = ownerRoot.GetComponent<NetworkPlayer>().m_Player;
        }

        isMine = OwnerID == PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
    }

    public bool IsMine()
    {
        return isMine;
    }
}
