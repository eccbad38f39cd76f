/*
 * Holds no data, and its Start and Update methods are empty.
 */
using UnityEngine;

public class FlightLoopTag : MonoBehaviour
{
    void Start()
    {
        
    }

    
    void Update()
    {
        
    }
}
