using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows notifications one at a time. A YesNo notification runs its action when Yes is clicked;
/// either button closes it and shows the next.
/// </summary>
public class NotificationHandler : MonoBehaviour
{
    public enum NotificationType
    {
        Info,
        YesNo
    }

    public static NotificationHandler Instance { get; private set; }

    [SerializeField] private GameObject m_Panel;
    [SerializeField] private TextMeshProUGUI m_Text;
    [SerializeField] private Button m_YesButton;
    [SerializeField] private Button m_NoButton;

    private readonly Queue<(string text, NotificationType type, Action onYes)> m_Queue = new Queue<(string text, NotificationType type, Action onYes)>();
    private Action m_OnYes;
    private bool m_Showing;

    private void Awake()
    {
        Instance = this;
        m_YesButton.onClick.AddListener(() => Close(true));
        m_NoButton.onClick.AddListener(() => Close(false));
    }

    public void AddNotification(string text, NotificationType type, Action onYes)
    {
        m_Queue.Enqueue((text, type, onYes));
        // Only starts showing when nothing is shown. Otherwise it waits for the shown one to
        // close.
        if (!m_Showing)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        if (m_Queue.Count == 0)
        {
            return;
        }
        (string text, NotificationType type, Action onYes) = m_Queue.Dequeue();
        m_Text.text = text;
        m_OnYes = onYes;
        // Info notifications close with the No button alone.
        m_YesButton.gameObject.SetActive(type == NotificationType.YesNo);
        m_Panel.SetActive(true);
        m_Showing = true;
    }

    private void Close(bool yes)
    {
        m_Panel.SetActive(false);
        m_Showing = false;
        // The action is cleared before it runs, so it runs at most once.
        Action onYes = m_OnYes;
        m_OnYes = null;
        if (yes)
        {
            // No closes without running the action.
            onYes?.Invoke();
        }
        // The action may add a notification, which then shows at once. This check keeps the queue
        // from advancing a second time.
        if (!m_Showing)
        {
            ShowNext();
        }
    }
}
