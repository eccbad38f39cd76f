using UnityEngine;

/// <summary>
/// A seat in a car, known to the network by NetworkIndex. inputHandler is set on the driver's seat
/// only: the input of the car the driver steers.
/// </summary>
public class Seat : MonoBehaviour
{
    public CarInput inputHandler;

    public int NetworkIndex { get; private set; }

    public void SetNetworkIndex(int index)
    {
        NetworkIndex = index;
    }
}
