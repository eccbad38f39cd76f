// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (uGUI): base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
