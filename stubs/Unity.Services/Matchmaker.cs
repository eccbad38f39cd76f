// Stand-in for Unity Matchmaker (Unity.Services.Matchmaker): every ticket is matched to the game server MATCHMAKER_SERVER names.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Matchmaker.Models;

namespace Unity.Services.Matchmaker
{
    public interface IMatchmakerService
    {
        Task<CreateTicketResponse> CreateTicketAsync(List<Player> players, CreateTicketOptions options);
        Task<TicketStatusResponse> GetTicketAsync(string ticketId);
        Task DeleteTicketAsync(string ticketId);
    }

    public static class MatchmakerService
    {
        public static IMatchmakerService Instance { get; } = new LocalMatchmakerService();
    }

    public class MatchmakerServiceException : Exception
    {
        public MatchmakerServiceException(string message) : base(message)
        {
        }
    }

    internal sealed class LocalMatchmakerService : IMatchmakerService
    {
        // Per ticket, how many times its status was asked.
        private readonly Dictionary<string, int> m_Tickets = new Dictionary<string, int>();

        public Task<CreateTicketResponse> CreateTicketAsync(List<Player> players, CreateTicketOptions options)
        {
            string id = Guid.NewGuid().ToString();
            lock (m_Tickets)
            {
                m_Tickets[id] = 0;
            }
            return Task.FromResult(new CreateTicketResponse(id));
        }

        // The first answer is InProgress, every later one Found with the server of MATCHMAKER_SERVER
        // ("ip:port", by default 127.0.0.1:7777) and a match id made from the ticket.
        public Task<TicketStatusResponse> GetTicketAsync(string ticketId)
        {
            int polls;
            lock (m_Tickets)
            {
                if (!m_Tickets.TryGetValue(ticketId, out polls))
                {
                    return Task.FromException<TicketStatusResponse>(new MatchmakerServiceException("Ticket not found: " + ticketId));
                }
                m_Tickets[ticketId] = polls + 1;
            }
            if (polls == 0)
            {
                return Task.FromResult(new TicketStatusResponse(new MultiplayAssignment(null, MultiplayAssignment.StatusOptions.InProgress, "Searching", null, null)));
            }
            string server = Environment.GetEnvironmentVariable("MATCHMAKER_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                server = "127.0.0.1:7777";
            }
            int colon = server.LastIndexOf(':');
            string matchId = "match-" + ticketId;
            return Task.FromResult(new TicketStatusResponse(new MultiplayAssignment(matchId, MultiplayAssignment.StatusOptions.Found, "Found",
                server.Substring(0, colon), int.Parse(server.Substring(colon + 1)))));
        }

        public Task DeleteTicketAsync(string ticketId)
        {
            lock (m_Tickets)
            {
                return m_Tickets.Remove(ticketId) ? Task.CompletedTask : Task.FromException(new MatchmakerServiceException("Ticket not found: " + ticketId));
            }
        }
    }
}

namespace Unity.Services.Matchmaker.Models
{
    public class Player
    {
        public Player(string id, object customData = null)
        {
            Id = id;
            CustomData = customData;
        }

        public string Id { get; }
        public object CustomData { get; }
    }

    public class CreateTicketOptions
    {
        public CreateTicketOptions(string queueName = null, Dictionary<string, object> attributes = null)
        {
            QueueName = queueName;
            Attributes = attributes;
        }

        public string QueueName { get; }
        public Dictionary<string, object> Attributes { get; }
    }

    public class CreateTicketResponse
    {
        public CreateTicketResponse(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class TicketStatusResponse
    {
        public TicketStatusResponse(object value)
        {
            Type = value.GetType();
            Value = value;
        }

        public Type Type { get; }
        public object Value { get; }
    }

    public class MultiplayAssignment
    {
        public enum StatusOptions
        {
            Timeout = 1,
            Failed = 2,
            InProgress = 3,
            Found = 4
        }

        public MultiplayAssignment(string matchId, StatusOptions status, string message, string ip, int? port)
        {
            MatchId = matchId;
            Status = status;
            Message = message;
            Ip = ip;
            Port = port;
        }

        public string MatchId { get; }
        public StatusOptions Status { get; }
        public string Message { get; }
        public string Ip { get; }
        public int? Port { get; }
    }
}
