// Stand-in for Unity's UnityEngine.UI.LayoutGroup and VerticalLayoutGroup (uGUI): nothing is drawn, so there are no positions to lay out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public abstract void SetLayoutVertical();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutVertical()
        {
        }
    }
}
