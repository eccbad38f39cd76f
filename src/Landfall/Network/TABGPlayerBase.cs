/*
 * Holds the networked state of one player shared by client and server sides: identity, health,
 * down and death flags, kill and death counts, pose, weapon and state flags. Blessings and curses
 * live in a private curse manager that the blessing and curse methods forward to. The other
 * methods are plain setters or small state transitions such as Down, Revive, Kill and Respawn,
 * while derived classes supply how position and the scene object are stored.
 */
using Epic.OnlineServices;
using Landfall.TABG.Gameplay;
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// TABGPlayerBase Can be used and derived from client and server..
    /// </summary>
    public abstract class TABGPlayerBase
    {
        /// <summary>
        /// Set only in the constructor, so every forwarding method below works on the same manager
        /// for the player's lifetime.
        /// </summary>
        private TABGPlayerCurseManager CurseManager
        {
            get;
            set;
        }

        #region PlayerTimeStates

        public TABGPlayerState PlayerState
        {
            get;
            private set;
        }

        public float DownTimeStamp
        {
            get;
            private set;
        }

        public bool IsAdmin
        {
            get;
            protected set;
        }

        public bool HasDropped
        {
            get;
            protected set;
        }

        public bool Inited
        {
            get;
            private set;
        }

        public bool IsDead
        {
            get;
            private set;
        }

        public bool IsDowned
        {
            get;
            private set;
        }

        public byte PlayerIndex
        {
            get;
            private set;
        }

        public byte GroupIndex
        {
            get;
            protected set;
        }

        public string PlayerName
        {
            get;
            private set;
        }

        public int ColourIndex
        {
            get;
            private set;
        }

        public GameObject PlayerObject
        {
            get;
            protected set;
        }

        public Vector3 PlayerPosition
        {
            get;
            protected set;
        }

        public Vector2 PlayerRotation
        {
            get; private set;
        }

        public Vector3 MovementDirection
        {
            get; private set;
        }

        public bool IsADS
        {
            get; private set;
        }

        public int WeaponType
        {
            get; private set;
        }

        public string WeaponName
        {
            get; private set;
        }

        public byte MovementType
        {
            get; private set;
        }

        public float Health
        {
            get; private set;
        }

        public byte NumberOfKills
        {
            get; private set;
        }

        public byte NumberOfDeaths
        {
            get; private set;
        }

        public string SteamID
        {
            get;
            protected set;
        }

        public string PlayFabID
        {
            get;
            protected set;
        }

        public Utf8String EpicUserName
        {
            get;
            protected set;
        }
        #endregion

        public TABGPlayerBase(string pName, byte playerIndex, bool isAdmin, int colourindex)
        {
            PlayerName = pName;

            // A null name is stored as an empty string, so PlayerName is never null.
            if (PlayerName == null)
                PlayerName = string.Empty;

            PlayerIndex = playerIndex;
            ColourIndex = colourindex;
            Health = 100f;
            // Weapon type starts at int.MaxValue until ChangeWeaponType is called.
            WeaponType = int.MaxValue;
            Inited = false;
            HasDropped = false;
            PlayerState = TABGPlayerState.None;
            IsAdmin = isAdmin;

            // Init curse manager.
            CurseManager = new TABGPlayerCurseManager();
        }

        public int[] GetBlessings() => CurseManager.GetBlessings();

        public List<int> GetCurses() => CurseManager.GetCurses();

        public int HasBlessingInBag(int blessing) => CurseManager.HasBlessingsInBag(blessing);

        /// <summary>
        /// This adds a blessing to a players inventory..
        /// </summary>
        public void AddBlessingToInventory(int blessingIndex) => CurseManager.AddBlessingInBag(blessingIndex);

        /// <summary>
        /// This removes a blessing from a equiped slot.
        /// </summary>
        /// <param name="blessing"></param>
        public void RemoveBlessingFromBag(int blessing) => CurseManager.RemoveBlessingFromBag(blessing);

        /// <summary>
        /// This ONLY replaces the blessings. it does not take away from the inventory bag
        /// </summary>
        public void ReplaceBlessings(int b1, int b2, int b3) => CurseManager.ReplaceBlessings(b1, b2, b3);

        /// <summary>
        /// This puts a blessing on index 0,1,2, no matter what is in the inventory.. it just will always apply
        /// </summary>
        public void AddBlessing(int index, int newblessing) => CurseManager.AddBlessing(index, newblessing);

        public void AddCurse(int newCurse) => CurseManager.AddCurse(newCurse);

        public void RemoveCurse(int curse) => CurseManager.RemoveCurse(curse);

        /// <summary>
        /// True when the curse list has at least one entry.
        /// </summary>
        public bool HasCurses() => CurseManager.GetCurses().Count > 0;

        public void Dropped()
        {
            HasDropped = true;
        }

        public void Revive()
        {
            // A revived player comes back with 15 health, not full health.
            Health = 15f;
            IsDowned = false;
        }

        public virtual void Kill()
        {
            // Dying also clears all three blessing slots by setting each to -1; NumberOfDeaths is
            // a byte, so in the default unchecked context the count after 255 wraps to 0.
            IsDead = true;
            NumberOfDeaths++;
            CurseManager.ReplaceBlessings(-1, -1, -1);
        }

        // Used by playfab server to associate a steamID to a player.
        public virtual void AssignAccountIDs(string steamID, string playfabID, string epicID = null)
        {
            SteamID = steamID;
            PlayFabID = playfabID;

            // A null epicID leaves any earlier EpicUserName in place, while SteamID and PlayFabID
            // are overwritten even with null.
            if (epicID != null)
                EpicUserName = new Utf8String(epicID);

            LandLog.Log("Assigning SteamID to " + PlayerName + ": " + steamID);
            LandLog.Log("Assigning PlayfabID to " + PlayerName + ": " + playfabID);
            LandLog.Log("Assigning EpicID to " + PlayerName + ": " + epicID);
        }

        /// <summary>
        /// Used when popping back into a room
        /// </summary>
        protected void UnInit()
        {
            Inited = false;
        }

        public void SetInited()
        {
            Inited = true;
        }

        public void AddKill()
        {
            // Byte counter: one kill past 255 wraps it to 0 in the default unchecked context.
            NumberOfKills++;
        }

        public void ResetKills()
        {
            NumberOfKills = 0;
        }

        public void UpdateRotation(Vector2 rot)
        {
            PlayerRotation = rot;
        }

        public void ChangeWeaponType(int weaponType)
        {
            WeaponType = weaponType;
        }

        public void UpdateHealth(float newHealth)
        {
            Health = newHealth;
        }

        // WHEN YOU JUST WANNA GIVE DUDES A BUFF!
        public void BuffThisDude()
        {
            // ORs the flag into the current state, keeping any others already set;
            // UpdatePlayerState instead replaces the whole value, dropping such flags.
            PlayerState = PlayerState | TABGPlayerState.Buff;
        }

        public void TranscendThisDude()
        {
            PlayerState = PlayerState | TABGPlayerState.Transcended;
        }

        public void Down()
        {
            // Going down resets Health to 100, and DownTimeStamp records Time.time at that moment
            // so the time spent downed can be measured.
            IsDowned = true;
            Health = 100f;
            DownTimeStamp = Time.time;
        }

        public void Respawn()
        {
            // Clears both flags but leaves Health as it was.
            IsDowned = false;
            IsDead = false;
        }

        public void UpdateIndex(byte newIndex)
        {
            PlayerIndex = newIndex;
        }

        public void UpdateGroupIndex(byte newIndex)
        {
            GroupIndex = newIndex;
        }

        public void UpdateMovementType(byte movement)
        {
            MovementType = movement;
        }

        public void UpdateMovementDirection(Vector3 moveDir)
        {
            MovementDirection = moveDir;
        }

        public void ChangeAimDownSightState(bool ads)
        {
            IsADS = ads;
        }

        public void TakeDamage(float dmg)
        {
            // No clamping: 10 health taking 25 damage leaves -15, and nothing here marks the
            // player downed or dead.
            Health -= dmg;
        }

        public void UpdatePlayerState(TABGPlayerState playerState)
        {
            PlayerState = playerState;
        }

        /// <summary>
        /// Derived classes decide how an incoming position is accepted and stored.
        /// </summary>
        public abstract void UpdatePosition(Vector3 pos);

        public abstract void UpdateObject(GameObject playerObject);
    }
}
