using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banner that announces a match modifier: title, description and icon, shown for
/// m_ShowTime seconds.
/// </summary>
public class SpecialRoundUI : MonoBehaviour
{
    [SerializeField] private GameObject m_Banner;
    [SerializeField] private TextMeshProUGUI m_TitleText;
    [SerializeField] private TextMeshProUGUI m_DescriptionText;
    [SerializeField] private Image m_Icon;
    [SerializeField] private float m_ShowTime = 5f;

    public void PlaySpecialRound(string title, string description, Sprite icon)
    {
        m_TitleText.text = title;
        m_DescriptionText.text = description;
        m_Icon.sprite = icon;
        StartCoroutine(ShowBanner());
    }

    private IEnumerator ShowBanner()
    {
        m_Banner.SetActive(true);
        yield return new WaitForSeconds(m_ShowTime);
        m_Banner.SetActive(false);
    }
}
