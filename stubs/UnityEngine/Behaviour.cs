// Stand-in for Unity's UnityEngine.Behaviour (engine core): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value)
                    return;
                enabledSelf = value;
                Engine.Refresh(this);
            }
        }
    }
}
