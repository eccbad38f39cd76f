using System.Collections.Generic;
using System.Linq;
using Landfall.Network;
using Landfall.StockMarket;
using Landfall.TABG.GearSystem;
using Landfall.TABG.UI;
using Landfall.TABG.UI.MainMenu;
using Landfall.TABG.UI.Tooltip;
using TMPro;
using PlayFab;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static CoreRig;
using static Menu;

// The main menu's screens as the program builds them, signed in to the stand-in PlayFab and Steam.
public class MenuScreenTests
{
    [Fact]
    public void LeaderboardShowsEachBoardAndMarksThePlayer()
    {
        new Menu();
        const string board = "MainMenu/Leaderboard/LeaderboardUI/";
        Click("MainMenu/Screens/Leaderboard");
        LeaderboardUICell[] Rows() => SceneBuilder.Find(board + "contentParent").GetComponentsInChildren<LeaderboardUICell>();
        Assert.Equal(new[] { "1 <noparse>Rival One</noparse> 120", "2 <noparse>Rival Two</noparse> 45" },
            Rows().Select(r => r.placementText.text + " " + r.nameText.text + " " + r.valueText.text));

        Click(board + "Tabs/Adjecent");
        LeaderboardUICell me = Rows().Last();
        Assert.Equal(("<noparse>Player</noparse>", "3"), (me.nameText.text, me.placementText.text));
        Assert.Equal(me.localPlayerColor, me.nameText.color);

        // Monthly boards have no level tab; the player without a monthly kill still shows around itself.
        Click(board + "Tabs/Monthly");
        Assert.False(SceneBuilder.Find(board + "Tabs").transform.Find("Level").gameObject.activeSelf);
        Assert.Equal(new[] { "14", "0" }, Rows().Select(r => r.valueText.text));
        Click(board + "Tabs/Wins");
        Click(board + "Tabs/Top");
        Assert.Equal("2", Rows().Single().valueText.text);
        Click(board + "Tabs/Friends");
        Assert.Empty(Rows());
    }

    [Fact]
    public void StockMarketListsTheIpoBuyAndTradesThroughTheCloudScript()
    {
        new Menu();
        const string market = "MainMenu/StockMarket/StockMarketHandler/";
        Click("MainMenu/Screens/StockMarket");
        Click(market + "Home/MakeIPO", 6);
        Assert.Equal(850, ServerCoins());

        // The owned page signs in again the first time and reads the owned stocks.
        Click(market + "Home/MyStocks", 30);
        Click(market + "Owned/Home");
        Click(market + "Home/MyStocks");
        Click(market + "Owned/Stock_Ownership_UI/Grid/StockCell(Clone)");
        Click(market + "Owned/Open");
        const string page = market + "Stock/Stock_Page_UI/";
        Assert.Equal(("Rival One", "Owners\n1", "Total Value\n150"), (Text(page + "m_StockNameText"), Text(page + "m_OwnersText"), Text(page + "m_TotalValueText")));

        SceneBuilder.Find(page + "m_NrOfStocksInput").GetComponent<TMPro.TMP_InputField>().text = "2";
        Click(page + "Buy");
        Assert.Equal(550, ServerCoins());
        Assert.True(SceneBuilder.Find(market + "Owned").activeSelf);

        // Amounts that are not a positive number are refused before any call; selling more than owned changes nothing.
        Click(market + "Owned/Open");
        foreach (string amount in new[] { "0", "two", "9" })
        {
            SceneBuilder.Find(page + "m_NrOfStocksInput").GetComponent<TMPro.TMP_InputField>().text = amount;
            Click(page + "Sell");
        }
        Assert.Equal(550, ServerCoins());
        Assert.Equal("{\"5EED000000000001\":\"3\"}", ServerData(PlayfabKeys.OWNED_STOCK_KEY));

        // Signing in again registers no second Steam answer: an authorized pack is reported once.
        SteamUser.SetMicroTxnAuthorized(true);
        Click("MainMenu/StockMarket/Back");
        Click("MainMenu/Screens/Store");
        Click("MainMenu/Store/PlayfabStoreUIHandler/Tabs/MoneyCoins");
        Click("MainMenu/Store/PlayfabStoreUIHandler/MoneyCoins/Items/MC_PACK_1000", 6);
        Assert.Equal("SUCESSFULLY PURCHASED", TakeMessage());
        Assert.Null(TakeMessage());
    }

    [Fact]
    public void OwnedStocksAreListedOnceWhenReadTwice()
    {
        new Menu();
        const string market = "MainMenu/StockMarket/StockMarketHandler/";
        Click("MainMenu/Screens/StockMarket");
        Click(market + "Home/MakeIPO", 6);

        // The program starts again for the same account, and the user opens the owned stocks while
        // the menu still signs in: both sign-ins read them.
        new Menu(signIn: false, newAccount: false);
        Click("MainMenu/Screens/StockMarket", 0);
        Click(market + "Home/MyStocks", 30);
        Click(market + "Owned/Home");
        Click(market + "Home/MyStocks");
        Assert.Single(SceneBuilder.Find(market + "Owned/Stock_Ownership_UI/Grid").GetComponentsInChildren<Landfall.StockMarket.UI.Stock_Owned_Cell_UI>());
    }

    [Fact]
    public void CatchphraseVoiceListOffersOwnedVoicesAndSavesThePick()
    {
        new Menu();
        Click("MainMenu/Screens/Store");
        Click("MainMenu/Store/PlayfabStoreUIHandler/Tabs/ThriftShop");
        Click("MainMenu/Store/PlayfabStoreUIHandler/ThriftShop/Items/VOICE_ROBOT", 6);
        Assert.Equal("SUCESSFULLY PURCHASED", TakeMessage());
        Click("MainMenu/Store/Back");

        Click("MainMenu/CatchPhraseUI/VoiceButton");
        var cells = SceneBuilder.Find("MainMenu/CatchPhraseUI/VoiceList").GetComponentsInChildren<Landfall.TABG.UI.Catchphrase.CatchphraseVoiceCell>();
        Assert.Equal(new[] { "Standard", "Robot" }, cells.Select(c => c.nameText.text));
        cells[1].OnPointerEnter(null);
        Assert.True(cells[1].selectedImage.enabled);
        cells[1].OnPointerClick(null);
        Frames(3);
        Assert.Equal("Robot", Text("MainMenu/CatchPhraseUI/VoiceButton/m_voiceText"));
        Assert.Equal("HELLO|GOOD GAME|WINNER|VOICE_ROBOT|1", ServerData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));
    }

    [Fact]
    public void PatchNotesFoundersPopUpAndFloatyButtonOnTheMenu()
    {
        new Menu();
        Click("MainMenu/Screens/PatchNotes");
        Assert.Equal("WHAT'S NEW", Text("MainMenu/PatchNotes/Header"));
        Click("MainMenu/PatchNotes/Back");
        Click("MainMenu/Screens/PatchNotes");
        Assert.Equal("NO NEW PATCH NOTES", Text("MainMenu/PatchNotes/Header"));

        // A founder sees the pop-up once the menu's camera move is in (an account of no pack sees none),
        // pages through it, a press during a page's animation dropped, and not again.
        F2P_PopUpHandler handler = SceneBuilder.Find("MainMenu/F2P_PopUpHandler").GetComponent<F2P_PopUpHandler>();
        F2P_PopUpHandler.FounderType shown = F2P_PopUpHandler.FounderType.None;
        handler.showAction = type => shown = type;
        Frames(1, 2f);
        Assert.False(handler.transform.Find("PopUp").gameObject.activeSelf);
        PlayFabManager.SetPlayerTypeStuff(PlayerType.TABG_Premium_Pack);
        Assert.False(handler.transform.Find("PopUp").gameObject.activeSelf);
        Frames(1);
        Assert.True(handler.objs[0].activeInHierarchy);
        Assert.Equal(F2P_PopUpHandler.FounderType.PayedFounder, shown);
        Click("MainMenu/F2P_PopUpHandler/PopUp/Next", 0);
        Click("MainMenu/F2P_PopUpHandler/PopUp/Next", 20);
        Assert.Equal(new[] { false, true, false }, handler.objs.Select(page => page.activeSelf));
        Assert.Equal("YOUR FOUNDER ITEMS", Text("MainMenu/F2P_PopUpHandler/PopUp/Page1/Text"));
        Click("MainMenu/F2P_PopUpHandler/PopUp/Next", 20);
        Assert.Equal(new[] { false, false, true }, handler.objs.Select(page => page.activeSelf));
        Assert.Equal(1, PlayerPrefs.GetInt("FoundersShown", 0));
        // The menu loaded again, as a later run's, shows it no more.
        SceneManager.LoadScene(0);
        Frames(1);
        PlayFabManager.SetPlayerTypeStuff(PlayerType.TABG_Founders_Pack);
        Frames(1, 2f);
        Frames(1);
        Assert.False(SceneBuilder.Find("MainMenu/F2P_PopUpHandler").transform.Find("PopUp").gameObject.activeSelf);

        // The floating button springs after its moving target in unscaled time (a long paused frame
        // moves it part of the way), caps at capY, and draws its line from padding beside its anchor.
        FloatyButton floaty = SceneBuilder.Find("MainMenu/FloatyButton").GetComponent<FloatyButton>();
        LineRenderer line = floaty.GetComponentInChildren<LineRenderer>();
        Time.timeScale = 0f;
        float startX = floaty.button.position.x;
        floaty.target.position = new Vector3(4f, 0f, 0f);
        Frames(1, 0.1f);
        Assert.InRange(floaty.button.position.x, startX + 0.01f, 5f);
        Frames(120);
        CoreRig.Near(new Vector3(5f, 1.5f, 0f), floaty.button.position, 0.05f);
        Assert.Equal(floaty.button.position, line.GetPosition(1));
        floaty.capY = 1f;
        Frames(120);
        Assert.True(floaty.isTooHighUp);
        Assert.True(floaty.button.position.y < 1.05f);
        Frames(300, 0.1f);
        CoreRig.Near(new Vector3(5f, 1f, 0f), floaty.button.position);
        CoreRig.Near(new Vector3(4f, 0f, 0f) + new Vector3(1f, 1f, 0f).normalized * 0.2f, line.GetPosition(0));
        CoreRig.Near(floaty.button.position, line.GetPosition(1));
    }

    // The squad mode picked on the menu is what its dropdown shows when the menu loads again, also
    // with no Steam lobby whose updates would pick it once more.
    [Fact]
    public void TheSquadModeDropdownShowsThePickedModeWhenTheMenuLoadsAgain()
    {
        new Menu(signIn: false);
        const string modes = "MainMenu/MatchModeUIHandler/m_MatchModeDropdown";
        TMP_Dropdown dropdown = SceneBuilder.Find(modes).GetComponent<TMP_Dropdown>();
        dropdown.value = dropdown.options.FindIndex(o => o.text == "SQUAD");
        SteamAPI.Shutdown();
        SceneManager.LoadScene(0);
        Frames(1);
        Assert.Equal(MatchMode.SQUAD, MatchModeUIHandler.Instance.CurrentMatchMode);
        Assert.Equal("SQUAD", Text(modes + "/Label"));
        FreshRun();
    }

    // The results screen's cluster of kill and death events: the first event colours the bar, and
    // hovering an icon shows who it was, dressing the menu's preview character in their gear.
    [Fact]
    public void ResultsTimelineEventShowsWhoOnHover()
    {
        EngineHost.Reset();
        var b = new SceneBuilder();
        CharacterGearHandler character = b.Add<CharacterGearHandler>(null, "Character");
        b.Add<DripCamera>(null, "DripCamera");
        ResultsScreenTimelineEventUI cluster = b.Add<ResultsScreenTimelineEventUI>(null, "Cluster");
        var death = ReslutsScreenTimeline.TimelineEvent.EventType.Death;
        var kill = ReslutsScreenTimeline.TimelineEvent.EventType.Kill;
        cluster.EventColor = new Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Color> { [death] = Color.white, [kill] = Color.green };
        cluster.EventSprite = new Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Sprite> { [death] = new Sprite(), [kill] = new Sprite() };
        cluster.iconPrefab = b.Prefab("Icon", typeof(Image), typeof(ReslutScreenTimelineEventIconUI));
        b.Fill();
        cluster.Images = new[] { b.Add<Image>(cluster.transform, "Bar") };
        cluster.hoverUI = new ResultsScreenTimelineEventUI.HoverUI { m_PlayerNameText = b.Add<TextMeshProUGUI>(cluster.m_hoverUI.transform, "Name"),
            m_KilledByText = b.Add<TextMeshProUGUI>(cluster.m_hoverUI.transform, "KilledBy"), m_KilledByWeapon = b.Add<Image>(cluster.m_hoverUI.transform, "Weapon") };
        character.AttachGear(new[] { 0, 2 });
        Frames(1);

        cluster.Setup(null, new List<ReslutsScreenTimeline.TimelineEvent>
        {
            new ReslutsScreenTimeline.TimelineEvent { evenType = death, KillInformation = new ResultsStats.KillInformation { PlayerName = "Eve", GearData = new[] { 1, 3 } } },
            new ReslutsScreenTimeline.TimelineEvent { evenType = kill, KillInformation = new ResultsStats.KillInformation { PlayerName = "Bob" } }
        });
        Assert.Equal(Color.white, cluster.Images[0].color);
        Image[] icons = cluster.iconParent.GetComponentsInChildren<Image>();
        Assert.Equal(new[] { Color.white, Color.green }, icons.Select(i => i.color));

        icons[0].GetComponent<ReslutScreenTimelineEventIconUI>().OnPointerEnter(null);
        Assert.Equal(("KILLED BY", "Eve", false), (cluster.hoverUI.m_KilledByText.text, cluster.hoverUI.m_PlayerNameText.text, cluster.hoverUI.m_KilledByWeapon.enabled));
        Assert.Equal(new[] { -1, -1, 1, 3 }, character.GetAllGearIndices().Take(4));
        icons[0].GetComponent<ReslutScreenTimelineEventIconUI>().OnPointerExit(null);
        Assert.False(cluster.m_hoverUI.activeSelf);
        Assert.Equal(new[] { 0, 2, -1, -1 }, character.GetAllGearIndices().Take(4));
    }

    // An inventory attachment cell with a scope fitted: its icon, what it takes, and the tooltip
    // pieces filled from it.
    [Fact]
    public void AttachmentSlotShowsItsPartAndFillsItsTooltip()
    {
        EngineHost.Reset();
        var scope = new GameObject("Scope").AddComponent<Pickup>();
        scope.itemName = "Red dot";
        scope.itemType = "Scope";
        scope.icon = new Sprite();
        var weapon = new GameObject("Weapon").AddComponent<WeaponSlot>();
        weapon.inventorySlot = new Landfall.TABG.Inventory.WeaponSlot { ScopeAttatchment = scope };
        var b = new SceneBuilder();
        AttatchmentSlot slot = b.Add<AttatchmentSlot>(b.Add(null, "Inventory", true).transform, "ScopeSlot");
        slot.weaponSlot = weapon;
        slot.attatchmentType = AttatchmentType.Scope;
        slot.slotName = "SCOPE";
        SceneBuilder.Set(slot, "ItemNameTooltip", b.Add(slot.transform, "NameTooltip", typeof(WeaponNameTooltipComponent), typeof(TextfieldTooltipComponent)));
        SceneBuilder.Set(slot, "ItemIconTooltip", b.Add(slot.transform, "IconTooltip", typeof(WeaponIconTooltipComponent), typeof(DummyTooltipComponent)));
        b.Fill();

        slot.Configure();
        Assert.Equal((true, false, scope.icon), (slot.icon.enabled, slot.emptyIcon.enabled, slot.icon.sprite));
        foreach (GameObject piece in slot.GetTooltipComponents())
        {
            foreach (TooltipComponent component in piece.GetComponentsInChildren<TooltipComponent>())
            {
                component.Setup(slot);
            }
        }
        GameObject name = slot.GetTooltipComponents()[0];
        Assert.Equal("Red dot", ((TextMeshProUGUI)SceneBuilder.Get(name.GetComponent<WeaponNameTooltipComponent>(), "WeaponName")).text);
        Assert.Equal("SCOPE", name.GetComponent<TextfieldTooltipComponent>().m_textField.text);
        Assert.Equal(scope.icon, slot.GetTooltipComponents()[1].GetComponent<WeaponIconTooltipComponent>().icon.sprite);

        var laser = new GameObject("Laser").AddComponent<Pickup>();
        laser.weaponType = Pickup.WeaponType.WeaponAttatchment;
        laser.gameObject.AddComponent<WeaponAttatchment>().m_attatchSlot = TABGWeapon.AttatchSlot.LaserSight;
        Assert.False(slot.CanPlace(laser));
        Assert.Same(scope, slot.Remove(1).Pickup);
        slot.Configure();
        Assert.True(slot.emptyIcon.enabled);
    }

    // In a match joined from the menu, the admin screen lists every admin command and a cell sends its command.
    [Fact]
    public void AdminScreenSendsACommandToTheServer()
    {
        using (var match = new Match(17640))
        {
            Click("HUD/AdminButton");
            Assert.Equal("Start Game", Text("HUD/Admin/AdminCommandUIHandler/m_contentParent/AdminCommandCell(Clone)/m_text"));
            Click("HUD/Admin/AdminCommandUIHandler/m_contentParent/AdminCommandCell(Clone)");
            Assert.Contains("Start Game", match.Request("AdminCommand"));
        }
    }
}
