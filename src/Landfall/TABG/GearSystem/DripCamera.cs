using UnityEngine;

namespace Landfall.TABG.GearSystem
{
    /// <summary>
    /// The menu's preview character. Dress shows other gear on it; Reset puts back the gear it wore
    /// before the first Dress.
    /// </summary>
    public class DripCamera : MonoBehaviour
    {
        private static DripCamera s_Instance;

        [SerializeField] private CharacterGearHandler m_Character;
        private int[] m_OwnGear;

        private void Awake()
        {
            s_Instance = this;
        }

        /// <summary>
        /// Null gear, as for a death with no killing player, dresses the character in nothing.
        /// </summary>
        public static void Dress(int[] gear)
        {
            s_Instance.m_OwnGear ??= s_Instance.m_Character.GetAllGearIndices();
            s_Instance.m_Character.RemoveAllGear();
            s_Instance.m_Character.AttachGear(gear ?? new int[0]);
        }

        public static void Reset()
        {
            if (s_Instance.m_OwnGear == null)
            {
                return;
            }
            s_Instance.m_Character.RemoveAllGear();
            s_Instance.m_Character.AttachGear(s_Instance.m_OwnGear);
            s_Instance.m_OwnGear = null;
        }
    }
}
