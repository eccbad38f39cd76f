// Stand-in for Unity's UnityEngine.Collider and BoxCollider (physics): plain, nothing collides.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }
}
