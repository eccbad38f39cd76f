using System.Collections.Generic;
using Landfall.TABG.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows received rewards one batch at a time: a header, a subheader and a cell per item. Closing
/// a batch shows the next queued one.
/// </summary>
public class ItemPopup : MonoBehaviour
{
    [SerializeField] private GameObject m_Panel;
    [SerializeField] private TextMeshProUGUI m_HeaderText;
    [SerializeField] private TextMeshProUGUI m_SubHeaderText;
    [SerializeField] private RecievedItemUI m_ItemTemplate;
    [SerializeField] private Button m_CloseButton;

    private readonly Queue<(Battlepass.Item[] items, string header, string subHeader)> m_Queue = new Queue<(Battlepass.Item[] items, string header, string subHeader)>();
    private readonly List<GameObject> m_Cells = new List<GameObject>();
    private bool m_Showing;

    private void Awake()
    {
        m_CloseButton.onClick.AddListener(Close);
    }

    public void EnqueItemsRecieved(Battlepass.Item[] items, string header, string subHeader)
    {
        m_Queue.Enqueue((items, header, subHeader));
        // While a batch is shown, new ones wait in the queue until Close.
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
        (Battlepass.Item[] items, string header, string subHeader) = m_Queue.Dequeue();
        m_HeaderText.text = header;
        m_SubHeaderText.text = subHeader;
        foreach (Battlepass.Item item in items)
        {
            // Copies go under the template's parent and are switched on. The template itself is
            // never destroyed.
            GameObject cell = Instantiate(m_ItemTemplate.gameObject, m_ItemTemplate.transform.parent);
            cell.SetActive(true);
            cell.GetComponent<RecievedItemUI>().Setup(item);
            m_Cells.Add(cell);
        }
        m_Panel.SetActive(true);
        m_Showing = true;
    }

    private void Close()
    {
        // Only the copies are destroyed, so the template is there for the next batch.
        foreach (GameObject cell in m_Cells)
        {
            Destroy(cell);
        }
        m_Cells.Clear();
        m_Panel.SetActive(false);
        // Cleared before ShowNext, which sets it again only if another batch is queued. Otherwise
        // the panel stays hidden.
        m_Showing = false;
        ShowNext();
    }
}
