// Stand-in for Unity QoS (Unity.Services.Qos): pings the QoS server of each region named by QOS_REGIONS and sorts them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Unity.Services.QoS.V2.Models;

namespace Unity.Services.Qos
{
    public interface IQosResult
    {
        string Region { get; }
        int AverageLatencyMs { get; }
        float PacketLossPercent { get; }
    }

    public interface IQosService
    {
        Task<IList<IQosResult>> GetSortedQosResultsAsync(string service, IList<string> regions);
    }

    public static class QosService
    {
        public static IQosService Instance { get; } = new PingQosService();
    }

    internal sealed class QosResult : IQosResult
    {
        public string Region { get; set; }
        public int AverageLatencyMs { get; set; }
        public float PacketLossPercent { get; set; }
    }

    internal sealed class PingQosService : IQosService
    {
        private const int Pings = 5;

        // QOS_REGIONS: "region=address;..." (e.g. "eu=127.0.0.1;us=127.0.0.1"); none when unset. An empty
        // region list asks every region; the best (least loss, then least latency) comes first.
        public Task<IList<IQosResult>> GetSortedQosResultsAsync(string service, IList<string> regions)
        {
            List<QosServer> servers = (Environment.GetEnvironmentVariable("QOS_REGIONS") ?? "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(entry => entry.Split('=', 2))
                .Select(pair => new QosServer(pair[0], pair[1]))
                .Where(server => regions.Count == 0 || regions.Contains(server.Region))
                .ToList();
            return Task.Run(() => (IList<IQosResult>)servers.Select(Measure)
                .OrderBy(result => result.PacketLossPercent).ThenBy(result => result.AverageLatencyMs).ToList());
        }

        private static IQosResult Measure(QosServer server)
        {
            using Ping ping = new Ping();
            List<long> times = new List<long>();
            for (int i = 0; i < Pings; i++)
            {
                PingReply reply = ping.Send(server.Ipv4, 1000);
                if (reply.Status == IPStatus.Success)
                {
                    times.Add(reply.RoundtripTime);
                }
            }
            return new QosResult
            {
                Region = server.Region,
                AverageLatencyMs = times.Count > 0 ? (int)times.Average() : int.MaxValue,
                PacketLossPercent = 100f * (Pings - times.Count) / Pings
            };
        }
    }
}

namespace Unity.Services.QoS.V2.Models
{
    // The QoS server of a region.
    public class QosServer
    {
        public QosServer(string region, string ipv4)
        {
            Region = region;
            Ipv4 = ipv4;
        }

        public string Region { get; }
        public string Ipv4 { get; }
    }
}
