namespace Landfall.TABG.Gear
{
    /// <summary>
    /// A clothing reward of the battle pass: the gear index it unlocks and the name shown for it.
    /// </summary>
    public class ClothingItem
    {
        public int Index;
        public string DisplayName;

        public ClothingItem(GearDataEntry entry)
        {
            Index = entry.m_index;
            DisplayName = entry.m_displayName;
        }
    }
}
