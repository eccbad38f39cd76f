using UnityEngine;

/// <summary>
/// Marks a team's spawn house in Brawl; its doors open only for that team.
/// </summary>
public class BrawlSpawnHouseTag : MonoBehaviour
{
    public byte TeamID;
}
