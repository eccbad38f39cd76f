/// <summary>
/// Contract for items that expose a string item ID through GetItemID.
/// </summary>
public interface IPlayfabGearItem
{
    public string GetItemID();
}
