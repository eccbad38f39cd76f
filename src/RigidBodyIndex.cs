/*
 * Stores a player byte and an index byte, set together through Init.
 */
using UnityEngine;
using Landfall.DABOMB;

public class RigidBodyIndex : MonoBehaviour
{
    public byte Player { get; private set; }
    public byte Index { get; private set; }

    public void Init(byte player, byte index)
    {
        Player = player;
        Index = index;
    }
}
