using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Landfall.TABG;
using Unity.Services.Authentication;
using Unity.Services.Matchmaker;
using Unity.Services.Matchmaker.Models;
using UnityEngine;
using MatchmakerPlayer = Unity.Services.Matchmaker.Models.Player;

/// <summary>
/// Finds a match through the Unity matchmaker: makes a ticket for the signed-in player and polls
/// it, handing every assignment to the caller, until it is found, fails or searching stops.
/// </summary>
public class UnityMatchmakerTicketer : MonoBehaviour
{
    private const int POLL_INTERVAL_MS = 1000;

    private string m_TicketId;

    /// <summary>
    /// The squad mode names the queue; version, game mode and squad size go as ticket attributes.
    /// Failed and timed-out assignments, and service errors, end the search through onError.
    /// </summary>
    public async void OnFindMatch(MatchMakeBackendModel request, Action<MultiplayAssignment> onResponse, Action<string> onError)
    {
        try
        {
            List<MatchmakerPlayer> players = new List<MatchmakerPlayer> { new MatchmakerPlayer(AuthenticationService.Instance.PlayerId) };
            Dictionary<string, object> attributes = new Dictionary<string, object>
            {
                { "Version", request.Version },
                { "GameMode", request.GameMode },
                { "SquadSize", request.SquadSize }
            };
            CreateTicketResponse ticket = await MatchmakerService.Instance.CreateTicketAsync(players, new CreateTicketOptions(request.SquadMode, attributes));
            m_TicketId = ticket.Id;
            while (m_TicketId == ticket.Id)
            {
                TicketStatusResponse status = await MatchmakerService.Instance.GetTicketAsync(ticket.Id);
                // StopSearching may have run while the poll was out.
                if (m_TicketId != ticket.Id)
                {
                    return;
                }
                if (status?.Value is MultiplayAssignment assignment)
                {
                    onResponse(assignment);
                    if (assignment.Status == MultiplayAssignment.StatusOptions.Found)
                    {
                        m_TicketId = null;
                        return;
                    }
                    if (assignment.Status == MultiplayAssignment.StatusOptions.Failed || assignment.Status == MultiplayAssignment.StatusOptions.Timeout)
                    {
                        m_TicketId = null;
                        onError(assignment.Message);
                        return;
                    }
                }
                await Task.Delay(POLL_INTERVAL_MS);
            }
        }
        catch (Exception e)
        {
            m_TicketId = null;
            onError(e.Message);
        }
    }

    /// <summary>
    /// A menu reload (cancelling matchmaking) ends the search, so no match found later connects.
    /// </summary>
    private void OnDestroy()
    {
        StopSearching();
    }

    /// <summary>
    /// Deletes the ticket still being polled, if any.
    /// </summary>
    public async void StopSearching()
    {
        string ticketId = m_TicketId;
        m_TicketId = null;
        if (ticketId == null)
        {
            return;
        }
        try
        {
            await MatchmakerService.Instance.DeleteTicketAsync(ticketId);
        }
        catch (Exception e)
        {
            LandLog.LogError("Could not delete matchmaking ticket: " + e.Message);
        }
    }
}
