using Landfall.Network;
using TMPro;
using UnityEngine;

namespace Landfall.TABG.ProceduralImage
{
    /// <summary>
    /// Shows battle pass progress: the level (shown one higher than stored, as LVL 1 for level 0)
    /// and the XP towards the next level. Given earlier values, it also shows the levels, or within
    /// one level the XP, gained since.
    /// </summary>
    public class BattlepassPreviewUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_LevelText;
        [SerializeField] private TextMeshProUGUI m_XPText;

        public void SetProgress(BattlepassInstanceStats pass)
        {
            SetProgress(pass, pass.level, pass.xp);
        }

        public void SetProgress(BattlepassInstanceStats pass, uint previousLevel, uint previousXP)
        {
            m_LevelText.text = previousLevel == pass.level ? $"LVL {pass.level + 1}" : $"LVL {previousLevel + 1} > LVL {pass.level + 1}";
            uint needed = (uint)Mathf.CeilToInt(BattlepassInstanceStats.GetXPNeededToLevel(pass.level, pass.passName));
            string gained = previousLevel == pass.level && pass.xp > previousXP ? $" (+{pass.xp - previousXP})" : string.Empty;
            m_XPText.text = $"{pass.xp} / {needed} XP{gained}";
        }
    }
}
