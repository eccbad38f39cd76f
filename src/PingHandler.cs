/*
 * Measures round-trip times. AddPingMessage stamps an identifier with the unscaled time.
 * PingMessageRecieved finds the first entry with that identifier, logs and returns the elapsed
 * milliseconds, and removes the entry.
 */
using System.Collections.Generic;
using UnityEngine;
public class PingMessage
{
    public int Identifier { get; private set; }
    public float TimeStamp { get; private set; }

    public PingMessage(int identifier)
    {
        Identifier = identifier;
        TimeStamp = Time.unscaledTime;
    }
}
public static class PingHandler
{
    static List<PingMessage> m_PingMessages = new List<PingMessage>();

    public static void AddPingMessage(int identifier)
    {
        m_PingMessages.Add(new PingMessage(identifier));
    }


    public static int PingMessageRecieved(int identifier)
    {
        float time = Time.unscaledTime;

        var pingMessage = m_PingMessages.Find((PingMessage p) =>
        {
            return p.Identifier == identifier;
        });

        if (pingMessage == null)
        {
            LandLog.LogError("Cannot find ping message with ID: " + identifier);
            // -1 means the identifier is unknown or was already answered.
            return -1;
        }

        var sendTime = pingMessage.TimeStamp;

        var totalTime = time - sendTime;

        LandLog.Log("Ping: " + (totalTime * 1000) + " ms");

        m_PingMessages.Remove(pingMessage);

        // The cast truncates toward zero: 0.0456 s gives 45 ms.
        return (int)(totalTime * 1000f);
    }
}
