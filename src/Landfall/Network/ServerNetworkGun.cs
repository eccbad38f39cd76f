/*
 * Holds a NetworkGun reference, set only inside the class, and a chunk grid position.
 */
using UnityEngine;

namespace Landfall.Network
{
    public class ServerNetworkGun : MonoBehaviour
    {
        public NetworkGun NetGun { get; private set; }

        public int ChunkPositionX;
        public int ChunkPositionZ;

    }
}
