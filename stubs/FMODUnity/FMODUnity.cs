// Stand-in for FMOD for Unity's FMODUnity components (audio): plain, no sound is played.
using UnityEngine;

namespace FMODUnity
{
    public class RuntimeManager : MonoBehaviour
    {
        public static void PlayOneShot(string path, Vector3 position = default)
        {
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public void Play()
        {
        }
    }

    public class StudioListener : MonoBehaviour
    {
    }
}
