/*
 * Base for tooltip parts; each one fills its own UI from a slot.
 */
using UnityEngine;

namespace Landfall.TABG.UI.Tooltip
{
    public abstract class TooltipComponent : MonoBehaviour
    {
        public abstract void Setup(Slot slot);
    }
}
