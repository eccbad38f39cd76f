// The main-menu scene (build index 0): the services that start the game, the connect panel, the
// lobby and matchmaking controls, the global canvas with its message box, and the menu screens.
using System;
using System.Linq;
using Landfall.Network;
using Landfall.StockMarket;
using Landfall.TABG.UI.Catchphrase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
    public const string Name = "MainMenu";

    public static void Build()
    {
        SceneBuilder b = new SceneBuilder();
        // Objects that keep themselves across scene loads are roots, as DontDestroyOnLoad needs.
        b.Add(null, "SteamManager", typeof(SteamManager));
        b.Add(null, "ServerConnector", typeof(ServerConnector));
        Transform global = b.Add(null, "GlobalCanvas", true, typeof(Canvas), typeof(GlobalCanvasSingleton)).transform;
        UIMessageBox messageBox = b.Add<UIMessageBox>(global, "UIMessageBox");
        GameObject box = Panel(b, messageBox.transform, "m_Box");
        SceneBuilder.Set(messageBox, "m_Box", box);
        SceneBuilder.Set(messageBox, "m_Text", b.Add<TextMeshProUGUI>(box.transform, "m_Text"));
        SceneBuilder.Set(messageBox, "m_DismissButton", Label(b.Add<Button>(box.transform, "m_DismissButton"), "OK"));

        Transform menu = b.Add(null, Name, true, typeof(Canvas)).transform;
        // The connector clears PlayFab's key actions in Awake, before the others register theirs; it
        // signs in, so WakeUpPlayFab (which signs in again) sits on the stock market's owned page.
        foreach (Type type in new[] { typeof(PhotonServerConnector), typeof(EOSSDKComponent), typeof(ReloadScene), typeof(MessageOfTheDayHandler),
            typeof(CharacterGearHandler), typeof(PlayerVisibility), typeof(DripMenu), typeof(CatchPhraseUI), typeof(MatchModeUIHandler),
            typeof(MatchmakingHandler), typeof(EnetServerConnectorUI) })
        {
            b.Add(menu, type.Name, type);
        }

        // The lobby's other members stand beside the player as three characters wearing their gear.
        Transform members = menu.Find(nameof(PlayerVisibility));
        SceneBuilder.Set(members.GetComponent<PlayerVisibility>(), "m_Characters", new[] { 1, 2, 3 }.Select(i => b.Add<CharacterGearHandler>(members, "Member" + i)).ToArray());
        // Quick match asks the Unity matchmaker when USE_UNITY_MATCHMAKER is 1, else the community backend.
        GameObject matchmaking = menu.Find(nameof(MatchmakingHandler)).gameObject;
        matchmaking.AddComponent<UnityMatchmakerTicketer>();
        SceneBuilder.Set(matchmaking.GetComponent<MatchmakingHandler>(), "m_UseUnityMatchmaker", Environment.GetEnvironmentVariable("USE_UNITY_MATCHMAKER") == "1");

        WaitingForMatchmakingUIHandler waiting = b.Add<WaitingForMatchmakingUIHandler>(menu, "WaitingForMatchmakingUIHandler");
        GameObject holder = Panel(b, waiting.transform, "m_CanvasHolder");
        SceneBuilder.Set(waiting, "m_CanvasHolder", holder);
        SceneBuilder.Set(waiting, "m_TextObject", b.Add<TextMeshProUGUI>(holder.transform, "m_TextObject"));
        SceneBuilder.Set(waiting, "m_ClockTextObject", b.Add<TextMeshProUGUI>(holder.transform, "m_ClockTextObject"));
        SceneBuilder.Set(waiting, "m_CancelButton", Label(b.Add<Button>(holder.transform, "m_CancelButton"), "CANCEL"));

        // The game-mode selector holds a grid of one button per mode, found by name.
        PhotonServerConnector connector = menu.Find(nameof(PhotonServerConnector)).GetComponent<PhotonServerConnector>();
        GameObject selector = Panel(b, connector.transform, "m_GameModeSelectorObject");
        SceneBuilder.Set(connector, "m_GameModeSelectorObject", selector);
        Transform grid = b.Add(selector.transform, "Grid").transform;
        foreach (GameMode mode in Enum.GetValues(typeof(GameMode)))
        {
            Label(b.Add<Button>(grid, mode.ToString()), mode.ToString().ToUpperInvariant());
        }
        Button start = Label(b.Add<Button>(connector.transform, "m_StartButton"), "READY");
        b.Add(start.transform, "ReadyImage", typeof(Image));
        SceneBuilder.Set(connector, "m_StartButton", start);

        MenuScreens.Build(b, menu);
        b.Fill();

        EnetServerConnectorUI enet = menu.Find(nameof(EnetServerConnectorUI)).GetComponent<EnetServerConnectorUI>();
        Label((Button)SceneBuilder.Get(enet, "m_JoinButon"), "JOIN");
        Label((Button)SceneBuilder.Get(enet, "m_JoinCodeButon"), "JOIN WITH CODE");
        Label((Button)SceneBuilder.Get(menu.Find(nameof(MatchmakingHandler)).GetComponent<MatchmakingHandler>(), "m_MatchMakeButton"), "PLAY");
        Label((Button)SceneBuilder.Get(connector, "m_LeaveGroupButton"), "LEAVE GROUP");
    }

    // An object shown only when the code opens it.
    public static GameObject Panel(SceneBuilder b, Transform parent, string name)
    {
        GameObject panel = b.Add(parent, name);
        panel.SetActive(false);
        return panel;
    }

    public static Button Label(Button button, string text)
    {
        button.GetComponentInChildren<TextMeshProUGUI>(true).text = text;
        return button;
    }
}
