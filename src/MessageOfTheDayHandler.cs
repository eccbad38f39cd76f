using TMPro;
using UnityEngine;

public class MessageOfTheDayHandler : MonoBehaviour
{
    public static MessageOfTheDayHandler Instance { get; private set; }

    [SerializeField] private TextMeshProUGUI m_MessageText;

    private void Awake()
    {
        // The latest instance to wake becomes Instance.
        Instance = this;
    }

    public void SetMessageOfTheDay(string message)
    {
        m_MessageText.text = message;
    }
}
