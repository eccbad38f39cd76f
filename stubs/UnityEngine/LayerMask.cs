// Stand-in for Unity's UnityEngine.LayerMask (physics): the bits of the layers it selects.
namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }
    }
}
