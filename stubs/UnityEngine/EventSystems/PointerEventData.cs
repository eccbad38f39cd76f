// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData (uGUI): the pointer event the host passes to handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }
}
