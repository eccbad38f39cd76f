// Stand-in for Unity's UnityEngine.Ping (engine core): an ICMP echo through System.Net.NetworkInformation.Ping.
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private readonly System.Net.NetworkInformation.Ping m_ping = new System.Net.NetworkInformation.Ping();
        private volatile bool m_isDone;
        private volatile int m_time = -1;

        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    var reply = await m_ping.SendPingAsync(address, 5000);
                    // As in Unity, a ping that gets no answer never finishes; the caller times it out.
                    if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                    {
                        m_time = (int)reply.RoundtripTime;
                        m_isDone = true;
                    }
                }
                catch (System.Exception)
                {
                }
            });
        }

        public bool isDone => m_isDone;

        // Milliseconds, -1 until done.
        public int time => m_isDone ? m_time : -1;

        public void DestroyPing()
        {
            m_ping.Dispose();
        }
    }
}
