/*
 * Holds the client-side network state of one car: a seat table built from the car's Seat
 * components and a list of damageable parts known by byte index. Parts are registered with
 * InitPart and can receive health through TakeDamage before any visual car is bound.
 * UpdateVisualCar then binds the car, gives it the index and pushes each stored part and its
 * health into it through AssignDamageParts. UpdateSeats rebinds the seat entries to a new set of
 * Seat components by matching names.
 */
using Landfall.TABG.Gameplay;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.Network
{
    public class TABGCarClient
    {
        // Cached from media message.
        private TABGClientSeat[] m_Seats;

        /// <summary>
        /// Parts in registration order; InitPart keeps PartIndex unique within the list.
        /// </summary>
        private List<TABGClientCarPart> m_DamageParts;

        public int NumberOfSeats
        {
            get { return m_Seats.Length; }
        }

        /// <summary>
        /// Static, so constructing any car replaces the damage callback seen by all cars.
        /// </summary>
        public static Action<int, byte, float> PartDamageAction
        {
            get;
            private set;
        }

        public Car CarReference
        {
            get;
            private set;
        }

        public int CarIndex
        {
            get;
            private set;
        }

        public int CarIdentifier
        {
            get;
            private set;
        }

        public TABGCarClient(Car c, Seat[] s, int i, int carID, Action<int, byte, float> a)
        {
            CarReference = c;
            CarIdentifier = carID;
            m_Seats = GetClientSeats(s);
            CarIndex = i;
            m_DamageParts = new List<TABGClientCarPart>();
            PartDamageAction = a;
        }

        private TABGClientSeat[] GetClientSeats(Seat[] s)
        {
            int c = s.Length;
            TABGClientSeat[] seats = new TABGClientSeat[c];

            for (int k = 0; k < c; k++)
            {
                var seat = s[k];
                // A seat counts as the driver seat when its Seat has an input handler.
                seats[k] = new TABGClientSeat(seat, seat.NetworkIndex, seat.name, seat.inputHandler != null);
            }

            return seats;
        }

        /// <summary>
        /// could be optimized
        /// </summary>
        public TABGClientSeat FindSeat(int index)
        {
            var count = m_Seats.Length;

            // Linear search by network index rather than array position; returns null when no seat
            // has that index. GetSeat instead indexes the array directly and throws when out of
            // range.
            for (int i = 0; i < count; i++)
            {
                if (m_Seats[i].NetworkIndex == index)
                    return m_Seats[i];
            }

            return null;
        }

        public TABGClientSeat GetSeat(int index)
        {
            return m_Seats[index];
        }

        public void UpdateSeats(Seat[] s)
        {
            for (int i = 0, c = s.Length; i < c; i++)
            {
                string seatName = s[i].name;
                // Seats are matched by name, so the first entry with that name wins; a name with
                // no match is logged and skipped, leaving entries on their old references.
                var seat = FindSeat(seatName);
                if (seat == null)
                {
                    LandLog.LogError("Cant find seat with name: " + seatName + " When updating seat for car: ", this.CarReference);
                    continue;
                }

                seat.UpdateSeatReference(s[i]);
            }
        }

        // Could be optimized.
        private TABGClientSeat FindSeat(string seatName)
        {
            var count = m_Seats.Length;

            for (int i = 0; i < count; i++)
            {
                if (m_Seats[i].SeatName == seatName)
                    return m_Seats[i];
            }

            return null;
        }

        private void AssignDamageParts()
        {
            var count = m_DamageParts.Count;
            TABGClientCarPart part = null;

            for (int i = 0; i < count; i++)
            {
                part = m_DamageParts[i];
                Damagable d = CarReference.ApplyNetworkDamagable(part.PartIndex, part.PartHealth, part.PartName, CarIndex, PartDamageAction);
                // A part the car cannot resolve is logged but still stored as null, so TakeDamage
                // later updates only its stored health.
                if (d == null)
                    LandLog.LogError("Cant find carPart with Name: " + part.PartName);

                part.UpdateDamagableObject(d);
            }
        }

        /// <summary>
        /// Used when synching up. first we do remote create event then we do networked create event.
        /// </summary>
        public void UpdateVisualCar(Car c)
        {
            // CarReference must be set before AssignDamageParts, which resolves every part against
            // it and hands over each part's stored health.
            CarReference = c;
            CarReference.AssignIndex(CarIndex);
            AssignDamageParts();
        }

        public void InitPart(byte partIndex, float partHealth, string partName)
        {
            // Create client part
            var clientPart = new TABGClientCarPart(partIndex, partHealth, partName);

            // A second InitPart with the same index is logged and ignored, keeping the first
            // health and name.
            if (m_DamageParts.Find(p => p.PartIndex == partIndex) != null)
            {
                LandLog.LogError("Part with index: " + partIndex + " Has already been inited..");
                return;
            }

            m_DamageParts.Add(clientPart);
        }

        public void TakeDamage(byte partIndex, float newPartHealth)
        {
            var clientPart = m_DamageParts.Find(p => p.PartIndex == partIndex);
            if (clientPart == null)
            {
                LandLog.LogError("Cant find car part with index: " + partIndex);
                return;
            }

            // Stored health is updated first so a later UpdateVisualCar applies the latest value.
            clientPart.UpdatePartHealth(newPartHealth);

            // A part without its damageable yet gets the stored health when the visual car is assigned.
            if (clientPart.DamageObject != null)
                clientPart.DamageObject.NetworkDamage(newPartHealth);
        }
    }
}
