/*
 * Shows an item's name and type. For blessings the type line becomes the rarity plus " blessing",
 * coloured by rarity.
 */
using Landfall.TABG;
using TMPro;
using UnityEngine;

namespace Landfall.TABG.UI.Tooltip
{
    public class WeaponNameTooltipComponent : TooltipComponent
    {
        [SerializeField]
        private TextMeshProUGUI WeaponName;
        [SerializeField]
        private TextMeshProUGUI WeaponType;
        [SerializeField]
        private TextMeshProUGUI AmmoCount;
        public override void Setup(Slot slot)
        {
            Pickup item = slot.GetItemInSlot();
            WeaponName.text = item.itemName;
            WeaponType.text = item.itemType;
            var blessing = item.GetComponent<BlessingPickup>();
            // Overrides the type text set just above, so blessing items never show their item
            // type.
            if (blessing)
            {
                var rarity = blessing.currentBlessing.rarity;
                WeaponType.text = rarity.ToString() + " blessing";
                WeaponType.color = Landfall.TABG.UI.InventoryUI.instance.BlessingTextColorLookup.GetColorFromRarity(rarity);
            }
        }
    }
}
