using UnityEngine;

namespace CATTANIMATIONS
{
    /// <summary>
    /// Marks a character animated by the CATT animation set, which TABGPlayerClient imports; the
    /// animation itself is the engine's.
    /// </summary>
    public class CATTAnimator : MonoBehaviour
    {
    }
}
