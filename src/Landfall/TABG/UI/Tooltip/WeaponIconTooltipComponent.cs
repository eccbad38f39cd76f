/*
 * Shows the icon of the item held in the slot.
 */
using UnityEngine;

namespace Landfall.TABG.UI.Tooltip
{
    public class WeaponIconTooltipComponent : TooltipComponent
    {
        public UnityEngine.UI.Image icon;
        public override void Setup(Slot slot)
        {
            icon.sprite = slot.GetItemInSlot().icon;
        }
    }
}
