/*
 * A tooltip part that needs no slot data; its Setup does nothing.
 */
using UnityEngine;

namespace Landfall.TABG.UI.Tooltip
{
    public class DummyTooltipComponent : TooltipComponent
    {
        public override void Setup(Slot slot)
        {
            return;
        }
    }
}
