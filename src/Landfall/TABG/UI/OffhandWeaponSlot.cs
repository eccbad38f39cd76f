namespace Landfall.TABG.UI
{
    /// <summary>
    /// The UI cell of the offhand weapon slot, bound to its inventory slot.
    /// </summary>
    public class OffhandWeaponSlot : Slot
    {
        public Inventory.WeaponSlot inventorySlot;
    }
}
