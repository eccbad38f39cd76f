/*
 * Holds one message received by the server: its event code, the sender's player ID and the payload
 * bytes, plus a ToString for logging that reports the payload length.
 */
using System;
using UnityEngine;

namespace Landfall.Network
{
    public class ServerPackage
    {
        public EventCode Code;
        public byte[] Buffer;
        public byte SenderPlayerID;

        public ServerPackage(EventCode eventCode, byte senderPlayerID, byte[] buffer)
        {
            Code = eventCode;
            Buffer = buffer;
            SenderPlayerID = senderPlayerID;
        }

        public override string ToString()
        {
            return "Package: " + Code.ToString() + " Size: " + Buffer.Length + " From Client: " +SenderPlayerID;
        }
    }
}
