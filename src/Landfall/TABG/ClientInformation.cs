using UnityEngine;
using System;

namespace Landfall.TABG
{
    /// <summary>
    /// Static class that can be queried if required, creating a static scriptable object known as the client
    /// information. It is used to dyanmically show new patchnotes when the game is updated.
    /// </summary>
    [CreateAssetMenu(fileName = "ClientInformation", menuName = "TABG/ClientData/ClientInformation", order = 999999)]
    public class ClientInformation : ScriptableObject
    {
        public PatchNotes m_LatestPatchNotes;

        private static ClientInformation _instance;

        /// <summary>
        /// Client informationi will resource load if the static instance is null, as we rely on being able to add
        /// new patchnotes asssets without modifying any code.
        /// </summary>
        public static ClientInformation Instance
        {
            get
            {
                if(_instance == null)
                {
                    // Needs an asset named "ClientInformation" in a Resources folder. If none is
                    // found, the load is retried on every access.
                    _instance = Resources.Load("ClientInformation") as ClientInformation;
                }

                return _instance;
            }
        }

        /// <summary>
        /// Used to seperate other parts of the game from direct knowledge about patch notes and therefore checks
        /// to see if new patch notes are available
        /// </summary>
        public PatchNotes GetNewPatchnote()
        {
            PatchNotes currentPatchNotes = m_LatestPatchNotes;

            if (currentPatchNotes == null)
                return null;

            // Check if latest patch note is out of date as we do not want it showing forever
            var timestamps = currentPatchNotes.PatchTimestamp;
            // Read as invariant-culture UTC; a timestamp without an offset counts as UTC. A null
            // or unparsable timestamp throws.
            var date = DateTime.Parse(timestamps, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
            var utcTime = DateTime.UtcNow;

            // Calculate difference
            var timeDiff = utcTime - date;
            // Notes stop showing 14 days after their timestamp. A note stamped 1st 10:00 UTC is
            // hidden from 15th 10:00 UTC.
            bool aMonthHasPassed = timeDiff.TotalDays >= 14d;

            if(aMonthHasPassed)
                return null;


            // Checks playerprefs if we have viewed this last patchnote as we do not want to force the player to eternally
            // look at updates;
            string lastViewedPatchNote = PlayerPrefs.GetString("LAST_PATCH_NOTES_SHOWN", string.Empty);

            // Store for the next session
            PlayerPrefs.SetString("LAST_PATCH_NOTES_SHOWN", currentPatchNotes.name);

            // if we have seen this patchnode exit so we don't seen the same thing forever.
            if (currentPatchNotes.name == lastViewedPatchNote)
                return null;


            // Reached only the first time an asset name is seen. The name was already stored, so
            // the next call returns null. Expired notes never update the stored name.
            return currentPatchNotes;
        }
    }
}
