namespace Landfall.TABG.UI
{
    /// <summary>
    /// The UI cell of a main weapon slot, bound to its inventory slot.
    /// </summary>
    public class WeaponSlot : Slot
    {
        public Inventory.WeaponSlot inventorySlot;
    }
}
