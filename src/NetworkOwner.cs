/*
 * Wraps an ownership record in a component. Awake sets the default owner. Either Init then
 * replaces it, with a copy of another object's owner or with a new record built from an index and
 * a root. The accessors pass calls through to the current record.
 */
using Landfall.Network;
using UnityEngine;

public class NetworkOwner : MonoBehaviour
{
    public InternalNetworkOwner InternalOwner { get; private set; }


    private void Awake()
    {
        InternalOwner = new InternalNetworkOwner();
    }

    public void Init(NetworkOwner owner)
    {
        InternalOwner = new InternalNetworkOwner(owner.InternalOwner);
    }

    public void Init(byte owner, Transform ownerRoot = null)
    {
        InternalOwner = new InternalNetworkOwner(owner,ownerRoot);
    }

    public bool IsMine()
    {
        return InternalOwner.IsMine();
    }

    public Transform OwnerRoot()
    {
        return InternalOwner.OwnerRoot;
    }

    public TABGPlayerClient OwnerPlayer()
    {
        return InternalOwner.OwnerPlayer;
    }

    public byte OwnerID()
    {
        return InternalOwner.OwnerID;
    }
}
