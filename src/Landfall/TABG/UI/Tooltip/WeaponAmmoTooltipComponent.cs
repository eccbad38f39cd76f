/*
 * Shows which ammo a gun needs, taking the icon and name from the Pickup on the gun's ammo type
 * object.
 */
using Landfall.TABG.UI.Tooltip;
using UnityEngine;
using UnityEngine.Serialization;

namespace Landfall.TABG.UI.Tooltip
{
    public class WeaponAmmoTooltipComponent : TooltipComponent
    {
        public UnityEngine.UI.Image ammoIcon;
        public TMPro.TextMeshProUGUI ammoText;
        public override void Setup(Slot slot)
        {
            var ammoType = slot.GetItemInSlot().Gun.m_ammoType;
            var ammoPickup = ammoType.GetComponent<Pickup>();
            ammoIcon.sprite = ammoPickup.icon;
            // The text reads Requires, followed by the ammo name in bold.
            ammoText.text = "Requires <b>" + ammoPickup.itemName;
        }
    }
}
