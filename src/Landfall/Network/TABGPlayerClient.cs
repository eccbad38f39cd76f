/*
 * Extends the shared player record with client-only data: the bound scene object, team, car, gear,
 * colour, cosmetic equipables, catchphrase and impostor flag. The constructor resolves the colour
 * and its hex form and parses a standard catchphrase, which AssignCatchphrase can later replace.
 * UpdatePosition stores at most one position per frame and stamps its time, which
 * TimeSinceLastPackage reads back.
 */
using System.Collections.Generic;
using UnityEngine;
using Landfall.TABG.Gameplay;
using CATTANIMATIONS;

namespace Landfall.Network
{
    public class TABGPlayerClient : TABGPlayerBase
    {
        public NetworkPlayer NetworkPlayerHandler
        {
            get;
            private set;
        }

        public byte PlayerTeamIndex
        {
            get;
            private set;
        }

        public Vector3 PlayerPositionDelta
        {
            get;
            private set;
        }

        public Transform PlayerHip
        {
            get;
            private set;
        }

        public bool IsDriving
        {
            get;
            private set;
        }

        public TABGCarClient CurrentCar
        {
            get;
            private set;
        }

        public int[] GearData
        {
            get;
            private set;
        }

        /// <summary>
        /// Time.time of the last accepted position; it starts at 0, so before any update
        /// TimeSinceLastPackage returns the time since startup.
        /// </summary>
        private float TimeOfLastPackage;

        public float SinceLastPackageRecieved
        {
            get;
            private set;
        }

        public Color Colour
        {
            get; private set;
        }

        public string ColourAsHex
        {
            get; private set;
        }

        public bool IsImpostor
        {
            get;
            private set;
        }

        public Dictionary<EquipableType, string> Equiped = new Dictionary<EquipableType, string>();

        public string[] catchphraseWords;
        public string catchphraseVoice;
        public float catchphrasePitch;

        private GameObject m_DebugObject;
        private GameObject m_SlowDebugObject;

        public TABGPlayerClient(string pName, byte playerIndex, byte groupIndex, bool admin, int colour) : base(pName, playerIndex, admin, colour)
        {
            GroupIndex = groupIndex;
            // byte.MaxValue stands for no team yet, and SetPlayerTeamIndex treats it as
            // unassigned.
            PlayerTeamIndex = byte.MaxValue;
            Colour = TABGColourDatabase.Instance.GetColourByIndex(colour);
            // Six hex digits for red, green and blue, without a leading hash or alpha.
            ColourAsHex = ColorUtility.ToHtmlStringRGB(Colour);

            CatchPhraseBank.ParseCatchphrasePlayfabString(PlayfabKeys.STANDARD_CATCHPHRASE, out this.catchphraseWords, out this.catchphraseVoice, out this.catchphrasePitch);
        }

        public void MakeImpostor()
        {
            IsImpostor = true;
        }

        public void ResetImpostor()
        {
            IsImpostor = false;
        }

        public void AssignGearData(int[] data)
        {
            GearData = data;
        }

        public void UpdateDrivingState(bool driving, TABGCarClient currentCar)
        {
            IsDriving = driving;
            CurrentCar = currentCar;
        }

        public void SetPlayerTeamIndex(byte playerTeamIndex)
        {
            // Changing an assigned team to a different one is logged as an error but still
            // applied; the first assignment from byte.MaxValue is silent.
            if (PlayerTeamIndex != byte.MaxValue && this.PlayerTeamIndex != playerTeamIndex)
                LandLog.LogError("TeamIndex is changed for player: " + this.PlayerName + " From teamIndex: " + this.PlayerTeamIndex + " To: " + playerTeamIndex);
            this.PlayerTeamIndex = playerTeamIndex;
        }

        /// <summary>
        /// Only the first position in a frame is kept: Time.time is constant within a frame, so a
        /// later call in that frame returns before storing.
        /// </summary>
        public override void UpdatePosition(Vector3 pos)
        {
            // Discard this
            if (Time.time == TimeOfLastPackage)
                return;

            TimeOfLastPackage = Time.time;

            PlayerPosition = pos;
        }

        /// <summary>
        /// Can change.
        /// </summary>
        public override void UpdateObject(GameObject playerObject)
        {
            PlayerObject = playerObject;
            // Both lookups must succeed; a player object without a Hip in its children makes the
            // .transform access throw.
            NetworkPlayerHandler = PlayerObject.FetchComponent<NetworkPlayer>();
            PlayerHip = PlayerObject.GetComponentInChildren<Hip>().transform;
        }

        public void ShowDebug()
        {
            this.m_DebugObject.SetActive(true);
            this.m_SlowDebugObject.SetActive(true);
        }

        public void HideDebug()
        {
            this.m_DebugObject.SetActive(false);
            this.m_SlowDebugObject.SetActive(false);
        }

        public float TimeSinceLastPackage()
        {
            return Time.time - TimeOfLastPackage;
        }

        public void AssignEquipable(EquipableType equipableType, string itemID)
        {
            // Inserts or overwrites, so each equipable type holds at most one item ID.
            if(Equiped.ContainsKey(equipableType))
            {
                Equiped[equipableType] = itemID;
                return;
            }
            Equiped.Add(equipableType, itemID);
        }

        public string GetEquipable(EquipableType equipableType, string standardItemID)
        {
            // Falls back to the given standard ID when nothing was assigned for that type.
            if (Equiped.ContainsKey(equipableType))
            {
                return Equiped[equipableType];
            }

            return standardItemID;
        }

        public void AssignCatchphrase(string data)
        {
            LandLog.Log("Assigned catchphrase: " + data + " to player: " + this.PlayerName);

            // Overwrites the catchphrase words, voice and pitch that the constructor parsed from
            // the standard key.
            CatchPhraseBank.ParseCatchphrasePlayfabString(data, out catchphraseWords, out catchphraseVoice, out catchphrasePitch);
        }
    }
}
