using UnityEngine;

namespace TABG
{
    /// <summary>
    /// Marks the transform that turns a character around; Player takes it as xRot.
    /// </summary>
    public class RotateByMouseInput : MonoBehaviour
    {
    }
}
