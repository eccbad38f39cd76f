using Landfall.TABG.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    /// <summary>
    /// A cell of the inventory UI. The defaults describe a slot that holds nothing and takes
    /// nothing; each kind of slot overrides what it does.
    /// </summary>
    public class Slot : MonoBehaviour
    {
        public bool isEmpty = true;
        public Image m_selectionImage;

        public virtual string GetSlotTooltip()
        {
            return string.Empty;
        }

        public virtual GameObject[] GetTooltipComponents()
        {
            return new GameObject[0];
        }

        public virtual Pickup GetItemInSlot()
        {
            return null;
        }

        public virtual int GetQuanitityInSlot()
        {
            return 0;
        }

        public virtual bool CanPlace(Pickup p)
        {
            return false;
        }

        /// <summary>
        /// Returns what was taken out.
        /// </summary>
        public virtual Stack Remove(int quanitity, bool fromSlotLogic = true)
        {
            return new Stack(null, 0);
        }

        /// <summary>
        /// Returns what the slot gives back: the displaced item, or the item itself if refused.
        /// </summary>
        public virtual Stack Place(Stack item)
        {
            return item;
        }

        public virtual void RightClick()
        {
        }

        public virtual void OnSelection()
        {
        }

        public virtual void OnDelection()
        {
        }
    }
}
