namespace Landfall.TABG.GameMode
{
    /// <summary>
    /// Matchmaking regions; the names are the keys of the region address table.
    /// </summary>
    public enum Region
    {
        US_WEST,
        US_EAST,
        EU,
        AS,
        Test
    }
}
