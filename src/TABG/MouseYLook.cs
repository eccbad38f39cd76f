using UnityEngine;

namespace TABG
{
    /// <summary>
    /// Marks the transform that pitches a character's aim; Player takes it as yRot.
    /// </summary>
    public class MouseYLook : MonoBehaviour
    {
    }
}
