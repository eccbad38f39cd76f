/*
 * Tracks one car seat on the client: its network index, name, driver flag, current occupant and
 * the scene Seat it maps to. Occupants are set and cleared directly, and UpdateSeatReference moves
 * the entry to a new Seat while keeping its network index.
 */
using Landfall.TABG.Gameplay;
using UnityEngine;

namespace Landfall.Network
{
    public class TABGClientSeat
    {
        public bool DriverSeat
        {
            get;
            private set;
        }

        public int NetworkIndex
        {
            get;
            private set;
        }

        public TABGPlayerClient Occupant
        {
            get;
            private set;
        }

        public string SeatName
        {
            get;
            private set;
        }

        public Seat SeatReference
        {
            get;
            private set;
        }

        public TABGClientSeat(Seat s, int index, string seatName, bool driverSeat)
        {
            SeatReference = s;
            NetworkIndex = index;
            SeatName = seatName;
            DriverSeat = driverSeat;
        }

        public void EjectOccupant()
        {
            Occupant = null;
        }

        public void SetOccupant(TABGPlayerClient c)
        {
            Occupant = c;
        }

        public void UpdateSeatReference(Seat s)
        {
            // The index is written onto the new Seat before storing it, so the scene seat and this
            // entry agree.
            s.SetNetworkIndex(NetworkIndex);
            SeatReference = s;
        }
    }
}
