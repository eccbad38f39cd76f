using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows queued messages one at a time. Dismissing the shown message hides it, runs its callback,
/// then shows the next one in the queue.
/// </summary>
public class UIMessageBox : MonoBehaviour
{
    [SerializeField] private GameObject m_Box;
    [SerializeField] private TextMeshProUGUI m_Text;
    [SerializeField] private Button m_DismissButton;

    private readonly Queue<(string message, Action onDismissed)> m_Queue = new Queue<(string message, Action onDismissed)>();
    private Action m_OnDismissed;
    private bool m_Showing;

    private void Awake()
    {
        m_DismissButton.onClick.AddListener(Dismiss);
    }

    public void QueueMessage(string message)
    {
        // With no callback, dismissing only moves on to the next message.
        QueueMessage(message, null);
    }

    public void QueueMessage(string message, Action onDismissed)
    {
        m_Queue.Enqueue((message, onDismissed));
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
        (string message, Action onDismissed) = m_Queue.Dequeue();
        m_OnDismissed = onDismissed;
        m_Text.text = message;
        m_Box.SetActive(true);
        m_Showing = true;
    }

    private void Dismiss()
    {
        m_Box.SetActive(false);
        m_Showing = false;
        // Taken and cleared before the call, so the callback runs once.
        Action onDismissed = m_OnDismissed;
        m_OnDismissed = null;
        onDismissed?.Invoke();
        // A callback that queues a message shows it at once. This check stops the next one from
        // replacing it.
        if (!m_Showing)
        {
            ShowNext();
        }
    }
}
