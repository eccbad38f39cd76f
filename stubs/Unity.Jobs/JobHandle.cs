// Stand-in for Unity.Jobs' JobHandle: the stand-in jobs run when scheduled, so there is nothing left to wait for.
namespace Unity.Jobs
{
    public struct JobHandle
    {
        public void Complete()
        {
        }
    }
}
