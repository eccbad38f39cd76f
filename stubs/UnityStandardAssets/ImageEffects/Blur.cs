// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Blur (image effect): plain, nothing is blurred.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
