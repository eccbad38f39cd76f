// The main menu's screens: each one hidden until its button in MainMenu/Screens opens it (the
// editor's persistent onClick to SetActive), and closed again by its Back button.
using System;
using Landfall.StockMarket;
using Landfall.TABG;
using Landfall.TABG.UI;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScreens
{
    public static void Build(SceneBuilder b, Transform menu)
    {
        Transform buttons = b.Add(menu, "Screens").transform;
        // The browser's rows are copies of a cell prefab; the selected server's connect button asks to join it.
        ServerBrowserUI browser = Screen(b, menu, buttons, "ServerBrowser", typeof(ServerBrowserUI)).GetComponentInChildren<ServerBrowserUI>(true);
        SceneBuilder.Set(browser, "m_cellPrefab", b.Prefab("ServerCell", typeof(Image), typeof(ServerBrowserServerCell)));
        ServerBrowserSelectedServerUI selected = b.Add<ServerBrowserSelectedServerUI>(browser.transform, "m_selectedServerUI");
        SceneBuilder.Set(browser, "m_selectedServerUI", selected);
        Button connect = MainMenuScene.Label(b.Add<Button>(selected.transform, "m_ConnectButton"), "CONNECT");
        SceneBuilder.Set(selected, "m_ConnectButton", connect);
        connect.onClick.AddListener(selected.AttemptConnect);
        // Each list's cells are copies of a prefab carrying the cell component.
        Screen(b, menu, buttons, "Leaderboard", typeof(LeaderboardUI)).GetComponentInChildren<LeaderboardUI>(true).cellPrefab = b.Prefab("LeaderboardCell", typeof(LeaderboardUICell));
        Screen(b, menu, buttons, "StockMarket", typeof(StockMarketNavigation), typeof(StockMarketHandler));
        Screen(b, menu, buttons, "Store", typeof(PlayfabStoreUIHandler));
        SceneBuilder.Set(Screen(b, menu, buttons, "Admin", typeof(AdminCommandUIHandler)).GetComponentInChildren<AdminCommandUIHandler>(true), "m_cellPrefab",
            b.Prefab("AdminCommandCell", typeof(AdminCommandUICell)));
        foreach (Type type in new[] { typeof(NotificationHandler), typeof(LevelProgressionUI) })
        {
            b.Add(menu, type.Name, type);
        }
    }

    public static GameObject Screen(SceneBuilder b, Transform menu, Transform buttons, string name, params Type[] components)
    {
        GameObject screen = MainMenuScene.Panel(b, menu, name);
        foreach (Type type in components)
        {
            b.Add(screen.transform, type.Name, type);
        }
        MainMenuScene.Label(b.Add<Button>(buttons, name), name.ToUpperInvariant()).onClick.AddListener(() => screen.SetActive(true));
        MainMenuScene.Label(b.Add<Button>(screen.transform, "Back"), "BACK").onClick.AddListener(() => screen.SetActive(false));
        return screen;
    }
}
