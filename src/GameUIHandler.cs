using Landfall.Network;
using TMPro;
using UnityEngine;

/// <summary>
/// The match HUD's state line and countdown, the room code panel and the connection warning.
/// It registers itself with ClientGameHandler, which drives it from the game state.
/// </summary>
public class GameUIHandler : MonoBehaviour
{
    [SerializeField] private GameObject m_HUD;
    [SerializeField] private TextMeshProUGUI m_StateText;
    [SerializeField] private TextMeshProUGUI m_CountdownText;
    [SerializeField] private GameObject m_RoomCode;
    [SerializeField] private GameObject m_ConnectionProblem;

    private void Awake()
    {
        ClientGameHandler.AssignGameUIHandler(this);
    }

    public void OnWaitingForPlayers()
    {
        ShowState("WAITING FOR PLAYERS");
    }

    public void OnShowRoomCode()
    {
        ShowState("WAITING FOR PLAYERS");
        m_RoomCode.SetActive(true);
    }

    public void OnCountdownStart(float time)
    {
        ShowState("MATCH STARTS IN");
        OnCountdownTick(time);
    }

    /// <summary>
    /// Whole seconds round up, and a tick below zero shows 0.
    /// </summary>
    public void OnCountdownTick(float time)
    {
        m_CountdownText.text = Mathf.CeilToInt(Mathf.Clamp(time, 0f, Mathf.Infinity)).ToString();
        m_CountdownText.gameObject.SetActive(true);
    }

    public void OnCustomTick(string text, float time)
    {
        ShowState(text);
        OnCountdownTick(time);
    }

    public void OnCountdownStop()
    {
        m_StateText.gameObject.SetActive(false);
        m_CountdownText.gameObject.SetActive(false);
        m_RoomCode.SetActive(false);
    }

    public void OnConnectionProblem()
    {
        m_ConnectionProblem.SetActive(true);
    }

    public void OnConnectionProblemSolved()
    {
        m_ConnectionProblem.SetActive(false);
    }

    public void HideHUD()
    {
        m_HUD.SetActive(false);
    }

    /// <summary>
    /// Back to the start of a match: HUD shown, no countdown, no warning.
    /// </summary>
    public void ResetUI()
    {
        OnCountdownStop();
        OnConnectionProblemSolved();
        m_HUD.SetActive(true);
    }

    private void ShowState(string text)
    {
        m_StateText.text = text;
        m_StateText.gameObject.SetActive(true);
    }
}
