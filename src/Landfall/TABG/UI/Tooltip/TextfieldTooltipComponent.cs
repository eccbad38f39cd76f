/*
 * Fills a text field with the tooltip text the slot provides.
 */
using Landfall.TABG;
using UnityEngine;
using TMPro;

namespace Landfall.TABG.UI.Tooltip
{
    public class TextfieldTooltipComponent : TooltipComponent
    {
        public TextMeshProUGUI m_textField;
        public override void Setup(Slot slot)
        {
            m_textField.text = slot.GetSlotTooltip();
        }
    }
}
