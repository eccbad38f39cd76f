using UnityEngine;

namespace Landfall.TABG.UI
{
    /// <summary>
    /// The 3D model on a featured store tile; it turns while the pointer is over the tile.
    /// </summary>
    public class FeaturedSetVisual : MonoBehaviour
    {
        [SerializeField] private float m_DegreesPerSecond = 90f;
        private bool m_Hovered;
        private float m_Angle;

        public void OnMouseEnterUI()
        {
            m_Hovered = true;
        }

        public void OnMouseExitUI()
        {
            m_Hovered = false;
        }

        private void Update()
        {
            if (m_Hovered)
            {
                m_Angle += m_DegreesPerSecond * Time.unscaledDeltaTime;
                transform.localRotation = Quaternion.Euler(new Vector3(0f, m_Angle, 0f));
            }
        }
    }
}
