using TMPro;
using UnityEngine;

/// <summary>
/// Shows the local player's money in a buy mode, as the server last reported it.
/// </summary>
public class GM_Money : MonoBehaviour
{
    public static GM_Money instance;

    [SerializeField] private TextMeshProUGUI m_MoneyText;

    private void Awake()
    {
        instance = this;
    }

    public void MoneyChanged(int money)
    {
        m_MoneyText.text = "$" + money;
    }
}
