// The main menu's screens: each one hidden until its button in MainMenu/Screens opens it (the
// editor's persistent onClick to SetActive), and closed again by its Back button. Buttons inside a
// screen call what the editor would wire them to; the code's own lists fill in at run time.
using System;
using FMODUnity;
using Landfall.Network;
using Landfall.StockMarket;
using Landfall.StockMarket.UI;
using Landfall.TABG;
using Landfall.TABG.UI;
using Landfall.TABG.ProceduralImage;
using Landfall.TABG.UI.Catchphrase;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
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
        Leaderboard(b, Screen(b, menu, buttons, "Leaderboard", typeof(LeaderboardUI)).GetComponentInChildren<LeaderboardUI>(true));
        StockMarket(b, Screen(b, menu, buttons, "StockMarket", typeof(StockMarketNavigation), typeof(StockMarketHandler)));
        Store(b, Screen(b, menu, buttons, "Store", typeof(PlayfabStoreUIHandler)).GetComponentInChildren<PlayfabStoreUIHandler>(true));
        PatchNotes(b, Screen(b, menu, buttons, "PatchNotes"), buttons.Find("PatchNotes").GetComponent<Button>());
        foreach (Type type in new[] { typeof(NotificationHandler), typeof(LevelProgressionUI), typeof(MenuCamSequence) })
        {
            b.Add(menu, type.Name, type);
        }
        FoundersPopUp(b, b.Add<F2P_PopUpHandler>(menu, nameof(F2P_PopUpHandler)));
        CatchphraseVoices(b, menu.Find(nameof(CatchPhraseUI)).GetComponent<CatchPhraseUI>());
        BattlePass(b, menu.Find(nameof(PhotonServerConnector)).GetComponent<PhotonServerConnector>());

        // A button floating beside the menu's character, tied to it by a line.
        FloatyButton floaty = b.Add<FloatyButton>(menu, nameof(FloatyButton));
        floaty.target = menu.Find(nameof(CharacterGearHandler));
        floaty.buttonTarget = b.Add(floaty.transform, "Anchor").transform;
        floaty.button = MainMenuScene.Label(b.Add<Button>(floaty.transform, "DripButton"), "DRIP").transform;
        floaty.buttonOffset = new Vector3(1f, 1.5f, 0f);
        b.Add(floaty.transform, "Line", typeof(LineRenderer));
    }

    public static GameObject Screen(SceneBuilder b, Transform menu, Transform buttons, string name, params Type[] components)
    {
        GameObject screen = MainMenuScene.Panel(b, menu, name);
        foreach (Type type in components)
        {
            b.Add(screen.transform, type.Name, type);
        }
        Button(b, buttons, name, () => screen.SetActive(true));
        Button(b, screen.transform, "Back", () => screen.SetActive(false));
        return screen;
    }

    private static Button Button(SceneBuilder b, Transform parent, string name, UnityAction onClick)
    {
        Button button = MainMenuScene.Label(b.Add<Button>(parent, name), name.ToUpperInvariant());
        button.onClick.AddListener(onClick);
        return button;
    }

    // A tab per statistic, per vision and per length; the rows are copies of the cell prefab.
    private static void Leaderboard(SceneBuilder b, LeaderboardUI board)
    {
        GameObject cell = b.Prefab("LeaderboardCell", typeof(LeaderboardUICell));
        cell.GetComponent<LeaderboardUICell>().localPlayerColor = new Color(1f, 0.8f, 0f, 1f);
        board.cellPrefab = cell;
        Transform tabs = b.Add(board.transform, "Tabs").transform;
        foreach (LeaderboardUI.LeaderboardType type in Enum.GetValues(typeof(LeaderboardUI.LeaderboardType)))
        {
            Button(b, tabs, type.ToString(), () => board.ShowLeaderboard((int)type));
        }
        foreach (LeaderboardUI.LeaderboardVision vision in Enum.GetValues(typeof(LeaderboardUI.LeaderboardVision)))
        {
            Button(b, tabs, vision.ToString(), () => board.SetLeaderboardVision((int)vision));
        }
        Button(b, tabs, "Alltime", () => board.ShowLeaderboard(false));
        Button(b, tabs, "Monthly", () => board.ShowLeaderboard(true));
        board.levelButton = tabs.Find("Level").gameObject;
    }

    // Pages by id: 0 home, 1 a stock, 4 the owned stocks (where a trade returns); 2 and 3 are
    // pages the code never opens.
    private static void StockMarket(SceneBuilder b, GameObject screen)
    {
        StockMarketNavigation navigation = screen.GetComponentInChildren<StockMarketNavigation>(true);
        Transform handler = screen.GetComponentInChildren<StockMarketHandler>(true).transform;
        GameObject[] pages = new GameObject[5];
        string[] names = { "Home", "Stock", "Page2", "Page3", "Owned" };
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i] = b.Add(handler, names[i]);
            pages[i].SetActive(i == 0);
        }
        SceneBuilder.Set(navigation, "m_Pages", pages);
        Button(b, pages[0].transform, "MakeIPO", PlayFabStockMarketManager.MakeIPO);
        Button(b, pages[0].transform, "MyStocks", () => navigation.GoToPageWithID(4));

        Stock_Page_UI page = b.Add<Stock_Page_UI>(pages[1].transform, nameof(Stock_Page_UI));
        SceneBuilder.Set(page, "m_BuyButton", MainMenuScene.Label(b.Add<Button>(page.transform, "Buy"), "BUY"));
        SceneBuilder.Set(page, "m_SellButton", MainMenuScene.Label(b.Add<Button>(page.transform, "Sell"), "SELL"));
        Button(b, pages[1].transform, "MyStocks", () => navigation.GoToPageWithID(4));

        // Opening the owned stocks the first time starts the stock market manager, which signs in
        // again to read them.
        b.Add(pages[4].transform, nameof(WakeUpPlayFab), typeof(WakeUpPlayFab));
        Stock_Ownership_UI owned = b.Add<Stock_Ownership_UI>(pages[4].transform, nameof(Stock_Ownership_UI));
        GameObject stockCell = b.Add(owned.transform, "StockCell", typeof(Button), typeof(Stock_Owned_Cell_UI));
        stockCell.SetActive(false);
        SceneBuilder.Set(owned, "m_StockCell", stockCell);
        GameObject empty = MainMenuScene.Panel(b, owned.transform, "EmptyStockCell");
        b.Add<TextMeshProUGUI>(empty.transform, "Text").text = "NO MORE STOCKS";
        SceneBuilder.Set(owned, "m_EmptyStockCell", empty);
        SceneBuilder.Set(owned, "m_Grid", b.Add(owned.transform, "Grid").transform);
        // A clicked cell selects its stock; Open shows the selected one.
        Button(b, pages[4].transform, "Open", () =>
        {
            navigation.GoToPageWithID(1);
            page.Init();
        });
        Button(b, pages[4].transform, "Home", () => navigation.GoToPageWithID(0));
    }

    // A page per store state with a tab each; a featured tile, and templates for the thrift and
    // coin-pack buttons.
    private static void Store(SceneBuilder b, PlayfabStoreUIHandler store)
    {
        store.gameObject.AddComponent<StudioEventEmitter>();
        Transform tabs = b.Add(store.transform, "Tabs").transform;
        GameObject[] pages = new GameObject[3];
        foreach (PlayfabStoreUIHandler.StoreState state in Enum.GetValues(typeof(PlayfabStoreUIHandler.StoreState)))
        {
            pages[(int)state] = b.Add(store.transform, state.ToString());
            pages[(int)state].SetActive(state == PlayfabStoreUIHandler.StoreState.Featured);
            Button(b, tabs, state.ToString(), () => store.GoToStoreState(state));
        }
        SceneBuilder.Set(store, "m_StatePages", pages);
        FeaturedItem tile = b.Add<FeaturedItem>(pages[0].transform, "FeaturedItem");
        ((RectTransform)b.Add(tile.transform, "Preview", typeof(RawImage)).transform).sizeDelta = new Vector2(150f, 100f);
        tile.m_renderTextureImage = tile.GetComponentInChildren<RawImage>();
        SceneBuilder.Set(store, "m_FeaturedItems", new[] { tile });
        SceneBuilder.Set(store, "m_ThriftItemTemplate", Template(b, pages[1].transform));
        SceneBuilder.Set(store, "m_MoneyCoinPackTemplate", Template(b, pages[2].transform));
        SceneBuilder.Set(store, "m_FeaturedShopTimeText", b.Add<TextMeshProUGUI>(pages[0].transform, "RefreshTime"));
        SceneBuilder.Set(store, "m_ThriftShopTimeText", b.Add<TextMeshProUGUI>(pages[1].transform, "RefreshTime"));
        Button(b, store.transform, "BattlePass", store.TryBuyBattlePass);
    }

    private static Button Template(SceneBuilder b, Transform parent)
    {
        Button template = b.Add<Button>(b.Add(parent, "Items").transform, "Template");
        template.gameObject.SetActive(false);
        return template;
    }

    // The notes of the latest patch, shown on opening until they have been seen once.
    private static void PatchNotes(SceneBuilder b, GameObject screen, Button open)
    {
        TextMeshProUGUI header = b.Add<TextMeshProUGUI>(screen.transform, "Header");
        TextMeshProUGUI notes = b.Add<TextMeshProUGUI>(screen.transform, "Notes");
        open.onClick.AddListener(() =>
        {
            PatchNotes latest = ClientInformation.Instance.GetNewPatchnote();
            header.text = latest == null ? "NO NEW PATCH NOTES" : latest.HeaderText;
            notes.text = latest == null ? "" : string.Join("\n", latest.Notes);
        });
    }

    // The founders pop-up: its first child opens with three pages, a Next button and the animation.
    private static void FoundersPopUp(SceneBuilder b, F2P_PopUpHandler popUp)
    {
        GameObject panel = MainMenuScene.Panel(b, popUp.transform, "PopUp");
        b.Add(panel.transform, "Animation", typeof(CurveAnimation));
        popUp.objs = new GameObject[3];
        for (int i = 0; i < popUp.objs.Length; i++)
        {
            popUp.objs[i] = b.Add(panel.transform, "Page" + i);
            b.Add<TextMeshProUGUI>(popUp.objs[i].transform, "Text").text = new[] { "THANK YOU, FOUNDER", "YOUR FOUNDER ITEMS", "ENJOY" }[i];
            popUp.objs[i].SetActive(i == 0);
        }
        Button(b, panel.transform, "Next", popUp.PressButton);
    }

    // The battle pass progress on the menu and on the end screen, and the pop-up that shows rewards.
    private static void BattlePass(SceneBuilder b, PhotonServerConnector connector)
    {
        SceneBuilder.Set(connector, "m_battlePassPreviewUI", b.Add<BattlepassPreviewUI>(connector.transform, "BattlepassPreview"));
        SceneBuilder.Set(connector, "m_EndScreenbattlePassPreviewUI", b.Add<BattlepassPreviewUI>(connector.transform, "EndScreenBattlepassPreview"));
        ItemPopup popUp = b.Add<ItemPopup>(connector.transform, "ItemPopup");
        GameObject panel = MainMenuScene.Panel(b, popUp.transform, "Panel");
        SceneBuilder.Set(popUp, "m_Panel", panel);
        SceneBuilder.Set(popUp, "m_HeaderText", b.Add<TextMeshProUGUI>(panel.transform, "Header"));
        SceneBuilder.Set(popUp, "m_SubHeaderText", b.Add<TextMeshProUGUI>(panel.transform, "SubHeader"));
        RecievedItemUI template = b.Add<RecievedItemUI>(b.Add(panel.transform, "Items").transform, "Template");
        template.gameObject.SetActive(false);
        SceneBuilder.Set(popUp, "m_ItemTemplate", template);
        SceneBuilder.Set(popUp, "m_CloseButton", MainMenuScene.Label(b.Add<Button>(panel.transform, "Close"), "CLOSE"));
        SceneBuilder.Set(connector, "m_ItemPopup", popUp);
    }

    // The in-match admin screen, opened by its HUD button: a cell per admin command.
    public static void Admin(SceneBuilder b, Transform hud)
    {
        GameObject screen = MainMenuScene.Panel(b, hud, "Admin");
        SceneBuilder.Set(b.Add<AdminCommandUIHandler>(screen.transform, nameof(AdminCommandUIHandler)), "m_cellPrefab",
            b.Prefab("AdminCommandCell", typeof(AdminCommandUICell), typeof(AdminCommandCellClick)));
        Button(b, hud, "AdminButton", () => screen.SetActive(!screen.activeSelf));
    }

    // The voice button opens a list with a cell per owned voice, copied from the inactive template.
    private static void CatchphraseVoices(SceneBuilder b, CatchPhraseUI ui)
    {
        CatchphraseVoiceButtonUI button = b.Add<CatchphraseVoiceButtonUI>(ui.transform, "VoiceButton");
        CatchphraseVoiceButtonDropdown dropdown = b.Add<CatchphraseVoiceButtonDropdown>(ui.transform, "VoiceList");
        CatchphraseVoiceCell cell = b.Add<CatchphraseVoiceCell>(dropdown.transform, "VoiceCell");
        cell.gameObject.SetActive(false);
        button.dropdown = dropdown;
        dropdown.ui = ui;
        dropdown.prefab = cell.gameObject;
        cell.dropdown = dropdown;
        cell.ui = ui;
        SceneBuilder.Set(dropdown, "m_openCloseAnim", dropdown.gameObject.AddComponent<CurveAnimation>());
        SceneBuilder.Set(ui, "m_VoiceButton", button);
    }
}

// The admin cell prefab's persistent onClick (kept by Instantiate, unlike listeners added at run
// time): a click runs the cell's command.
public class AdminCommandCellClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        GetComponent<AdminCommandUICell>().Run();
    }
}
