/*
 * Pairs a Pickup in the scene with a gun index and a unique identifier, all fixed at construction.
 * GunPosition reads the pickup's transform on each access, so it follows the pickup if it moves.
 */
using UnityEngine;

namespace Landfall.Network
{
    public class NetworkGun : IServerEntity
    {
        public Vector3 GunPosition
        {
            get
            {
                return this.PickUpGun.transform.position;
            }
        }

        public Pickup PickUpGun { get; private set; }

        public int GunIndex { get; private set; }

        public int GunUniqueIdentifier { get; private set; }

        public NetworkGun(Pickup pickUpGun, int gunIndex, int gunUniqueIdentifier)
        {
            this.PickUpGun = pickUpGun;
            this.GunIndex = gunIndex;
            this.GunUniqueIdentifier = gunUniqueIdentifier;
        }
    }
}
