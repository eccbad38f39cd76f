using System;
using UnityEngine;

namespace Landfall.TABG.UI
{
    /// <summary>
    /// The text colour of each blessing rarity, in CurseList order.
    /// </summary>
    [Serializable]
    public class BlessingTextColorLookup
    {
        public Color[] rarityColors =
        {
            new Color(1f, 1f, 1f, 1f),
            new Color(0.2f, 0.5f, 1f, 1f),
            new Color(0.6f, 0.2f, 0.9f, 1f),
            new Color(1f, 0.6f, 0.1f, 1f),
        };

        public Color GetColorFromRarity(CurseList rarity)
        {
            return rarityColors[(int)rarity];
        }
    }
}
