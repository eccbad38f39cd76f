using UnityEngine;

/// <summary>
/// No behaviour of its own.
/// </summary>
public class FloorLootModifier : MonoBehaviour
{
    
    void Start()
    {
        
    }

    
    void Update()
    {
        
    }
}
