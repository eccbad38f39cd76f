/*
 * Opens the door by playing the CodeAnimationTABG component on the same object.
 */
using Landfall.Network;
using UnityEngine;
using UnityEngine.Networking;
public class MapDoorTAG : MonoBehaviour
{
    public void OpenDoor()
    {
        GetComponent<CodeAnimationTABG>().Play();
    }
}
