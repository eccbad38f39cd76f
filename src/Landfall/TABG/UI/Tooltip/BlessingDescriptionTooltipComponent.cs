/*
 * Lists a blessing's stat lines in a tooltip, each coloured by whether it is positive or negative.
 */
using System;
using UnityEngine;

namespace Landfall.TABG.UI.Tooltip
{
    public class BlessingDescriptionTooltipComponent : TooltipComponent
    {
        public Color positiveColor;
        public Color negativeColor;
        
        public override void Setup(Slot slot)
        {
            var text = GetComponent<TMPro.TextMeshProUGUI>();
            var pickup = slot.GetItemInSlot().GetComponent<BlessingPickup>();
            if (pickup)
            {
                var desc = pickup.currentBlessing.statDescriptions;
                for (int i = 0; i < desc.Count; i++)
                {
                    // A newline goes only between entries, so there is none before the first or
                    // after the last.
                    if (i > 0) text.text += Environment.NewLine;
                    text.text += "<color=#" + ColorUtility.ToHtmlStringRGB(desc[i].isPositive ? positiveColor : negativeColor) + ">";
                    // Custom text replaces the number. Otherwise an amount of 10 and a value of
                    // Damage give <color=#RRGGBB>10, four spaces, then <color=white>Damage.
                    if (!string.IsNullOrEmpty(desc[i].specificText))
                    {
                        text.text += desc[i].specificText;
                    }
                    else
                    {
                        text.text += desc[i].amount + "    <color=white>" + desc[i].value;
                    }
                    
                }
            }
        }
    }
}
