using UnityEngine;

/// <summary>
/// Marks a loot item as a blessing and names the blessing it gives.
/// </summary>
public class BlessingPickup : MonoBehaviour
{
    public Curse currentBlessing;
}
