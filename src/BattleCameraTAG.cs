using UnityEngine;

/// <summary>
/// The camera that shows the end of a brawl: Init switches it on where it stands, over the
/// battlefield; GoToPodium moves it to m_PodiumView, facing the podium.
/// </summary>
public class BattleCameraTAG : MonoBehaviour
{
    [SerializeField]
    private Transform m_PodiumView;

    public void Init()
    {
        GetComponent<Camera>().enabled = true;
    }

    public void GoToPodium()
    {
        transform.position = m_PodiumView.position;
        transform.rotation = m_PodiumView.rotation;
    }
}
