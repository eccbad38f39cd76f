using System.Collections.Generic;

namespace Landfall.TABG.Gameplay
{
    /// <summary>
    /// A player's blessings and curses by database index: three equipped blessing slots (-1 is
    /// empty), the blessings kept in the bag, and the curses on the player.
    /// </summary>
    public class TABGPlayerCurseManager
    {
        private int[] m_Blessings = new int[] { -1, -1, -1 };
        private List<int> m_BlessingBag = new List<int>();
        private List<int> m_Curses = new List<int>();

        public int[] GetBlessings() => m_Blessings;

        public List<int> GetCurses() => m_Curses;

        /// <summary>
        /// How many of this blessing the bag holds.
        /// </summary>
        public int HasBlessingsInBag(int blessing) => m_BlessingBag.FindAll((int b) => b == blessing).Count;

        public void AddBlessingInBag(int blessing) => m_BlessingBag.Add(blessing);

        public void RemoveBlessingFromBag(int blessing) => m_BlessingBag.Remove(blessing);

        public void ReplaceBlessings(int b1, int b2, int b3)
        {
            m_Blessings[0] = b1;
            m_Blessings[1] = b2;
            m_Blessings[2] = b3;
        }

        public void AddBlessing(int index, int blessing) => m_Blessings[index] = blessing;

        public void AddCurse(int curse) => m_Curses.Add(curse);

        public void RemoveCurse(int curse) => m_Curses.Remove(curse);
    }
}
