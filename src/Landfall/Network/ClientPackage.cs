using System;
using ENet;

namespace Landfall.Network
{
    /// <summary>
    /// Splits a raw packet into its first byte, the event code, and the remaining payload.
    /// </summary>
    public class ClientPackage
    {
        // Event received from server
        public EventCode Code;
        // Optional buffer with event data
        public byte[] Buffer;

        /// <summary>
        /// Copies out of the ENet packet so the data stays valid after the packet is released.
        /// </summary>
        public ClientPackage(Event enetEvent)
        {
            byte[] packet = new byte[enetEvent.Packet.Length];
            enetEvent.Packet.CopyTo(packet);
            // Get message type
            Code = (EventCode)packet[0];
            // Initialize and set buffer if there is one inside the package
            Buffer = new byte[packet.Length - 1];
            // A one-byte packet gives an empty buffer; an empty packet would fail at the code
            // read.
            Array.Copy(packet, 1, Buffer, 0, Buffer.Length);
        }

        public ClientPackage(byte[] buffer)
        {
            // Get message type
            Code = (EventCode)buffer[0];
            // Initialize and set buffer if there is one inside the package
            Buffer = new byte[buffer.Length - 1];
            Array.Copy(buffer, 1, Buffer, 0, Buffer.Length);
        }

        public override string ToString()
        {
            return "Package: " + Code + " Size: " + Buffer.Length;
        }
    }
}
