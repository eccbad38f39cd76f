// Stand-in for Unity's UnityEngine.Canvas (UI): nothing is drawn, so there is no pending layout to force.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
