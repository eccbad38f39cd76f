// Stand-in for Unity's UnityEngine.ParticleSystem (effects): plain, it records that it plays and emits nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}
