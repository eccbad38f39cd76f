using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landfall.Network;
using Landfall.TABG.UI;
using PlayFab;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static CoreRig;
using static Menu;

// The main menu's account side on the stand-in PlayFab and Steam: sign-in, the store and the battle pass.
public class MenuAccountTests
{
    /// <summary>
    /// The store UI path under the menu scene, shared by the store tests.
    /// </summary>
    const string Store = "MainMenu/Store/PlayfabStoreUIHandler/";

    [Fact]
    public void SignInLoadsTheAccountAndSavesDefaultsForANewPlayer()
    {
        new Menu();
        Assert.False(string.IsNullOrEmpty(PhotonServerConnector.PlayFabID));
        Assert.Equal("Welcome back to the island!", Text("MainMenu/MessageOfTheDayHandler/m_MessageText"));
        // A new player gets 1000 coins, a beanie, and the standard parrot, music and drip saved as
        // equipped.
        Assert.Equal(1000, PlayFabManager.GetPlayerMoneyCoins());
        Assert.True(PlayFabManager.ValidateOwnerShipItem("CLOTHING_BEANIE"));
        Assert.Equal(PlayfabKeys.STANDARD_PARROT, ServerData(PlayfabKeys.EQUIPED_PARROT_KEY));
        Assert.Equal(PlayfabKeys.STANDARD_MUSIC, ServerData(PlayfabKeys.EQUIPED_MUSIC_KEY));
        Assert.Equal(PlayfabKeys.STANDARD_DRIP, ServerData(PlayfabKeys.EQUIPED_DRIP_KEY));

        // What another player's client reads of this one, and the matchmaking report.
        var other = new TABGPlayerClient("Me", 1, 0, false, 0);
        // This points the other client at this account, so what it reads is what this player sent.
        other.AssignAccountIDs("1", PhotonServerConnector.PlayFabID);
        PlayFabManager.SetEquipped(EquipableType.Parrot, "PARROT_GOLDEN");
        PlayFabManager.SendEquipables();
        // The read comes after the send. All three calls are asynchronous and finish within the
        // frames below.
        PlayFabManager.GetEquipablesForPlayer(other, null);
        PlayFabManager.SendMatchmakingErrorEvent("timed out", "room", "unity", "Me");
        Frames(3);
        Assert.Equal("PARROT_GOLDEN", other.GetEquipable(EquipableType.Parrot, null));
        Assert.Equal("timed out", PlayFabTitle.PlayerEvents.Single(e => e.eventName == "Matchmaking_Failed").body["message"]);
    }

    [Fact]
    public void FailedSignInRetriesThenAsksToQuit()
    {
        new Menu(signIn: false);
        // With Steam shut down the sign-in cannot succeed. The menu retries, then shows the login
        // error whose callback requests quit.
        SteamAPI.Shutdown();
        Assert.True(Until(() => Message() != null));
        Assert.True(string.IsNullOrEmpty(PhotonServerConnector.PlayFabID));
        Assert.Equal(ErrorMessages.FAILED_PLAYFAB_LOGIN, TakeMessage());
        Assert.True(Application.isQuitRequested);
        FreshRun();
    }

    [Fact]
    public void StoreSellsForCoinsAndRefusesOwnedItems()
    {
        new Menu();
        Click("MainMenu/Screens/Store");
        Assert.Equal("500 MC", Text(Store + "Featured/FeaturedItem/m_cost"));
        Assert.Equal("NEW ITEMS 2030-01-07T00:00:00Z", Text(Store + "Featured/RefreshTime"));
        Click(Store + "Tabs/ThriftShop");
        // The owned mark follows the item name after two spaces.
        Assert.Equal("Beanie  OWNED", Text(Store + "ThriftShop/Items/CLOTHING_BEANIE/Text"));

        Click(Store + "ThriftShop/Items/CLOTHING_BEANIE");
        Assert.Equal("Already Owned", TakeMessage());
        Click(Store + "ThriftShop/Items/CLOTHING_SUNGLASSES", 6);
        Assert.Equal("SUCESSFULLY PURCHASED", TakeMessage());
        Assert.Equal("Sunglasses  OWNED", Text(Store + "ThriftShop/Items/CLOTHING_SUNGLASSES/Text"));

        Click(Store + "Tabs/Featured");
        Click(Store + "Featured/FeaturedItem", 6);
        Assert.Equal("SUCESSFULLY PURCHASED", TakeMessage());
        Assert.Equal("OWNED", Text(Store + "Featured/FeaturedItem/m_cost"));
        // 1000 start - 500 featured - 250 sunglasses = 250, shown in the UI and held on the
        // server.
        Assert.Equal("250 MC", Text(Store + "m_MoneyCoinsText"));
        Assert.Equal(250, ServerCoins());
    }

    [Fact]
    public void FeaturedTileOfAStoreItemMissingFromTheCatalogIsHidden()
    {
        // The featured store lists an item the catalog no longer has: its tile gets no item.
        new Menu(signIn: false);
        object title = typeof(PlayFabTitle).GetField("Data", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        var stores = (Dictionary<string, List<string>>)title.GetType().GetField("Stores").GetValue(title);
        // This id has no catalog entry, which puts a catalog-less item first in the featured
        // store.
        stores["FeaturedShop"].Insert(0, "SET_RETIRED");
        // Wait until both the battle pass stats and the weekly shop have loaded before opening the
        // store.
        Assert.True(Until(() => PhotonServerConnector.CACHED_BATTLE_PASS_STATS != null && PlayFabManager.GetWeeklyShopItems().Count > 0));
        Frames(5);

        Click("MainMenu/Screens/Store");
        Assert.False(SceneBuilder.Find(Store + "Featured").transform.Find("FeaturedItem").gameObject.activeSelf);
        // The hidden tile charged nothing.
        Assert.Equal("1000 MC", Text(Store + "m_MoneyCoinsText"));
    }

    [Fact]
    public void AKeyWhoseHandlersWereAllRemovedStillUpdates()
    {
        // The store screen's way of leaving: its handler added, then removed.
        FreshRun();
        // The test passes as long as invoking a key whose handler list was emptied does not throw.
        System.Action handler = () => { };
        PlayFabManager.AddKeyAction(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY, handler);
        PlayFabManager.RemoveKeyAction(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY, handler);
        PlayFabManager.InvokeKeyAction(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY);
    }

    [Fact]
    public void RealMoneyStaysUnpaidUntilSteamAuthorizesAndCoinPacksWaitEightSeconds()
    {
        new Menu();
        Click("MainMenu/Screens/Store");
        Click(Store + "Tabs/MoneyCoins");
        // Without Steam authorization the order is never paid, and the coins stay at 1000.
        Click(Store + "MoneyCoins/Items/MC_PACK_1000", 6);
        Assert.Matches("^failed to purchase Order [0-9A-F]+ is not paid$", TakeMessage());
        Assert.Equal(1000, ServerCoins());

        SteamUser.SetMicroTxnAuthorized(true);
        Click(Store + "MoneyCoins/Items/MC_PACK_1000", 6);
        // An authorized pack reports nothing at once. After 8 s of frame time the next click
        // reports the purchase: 1000 + 1000 = 2000.
        Assert.Null(TakeMessage());
        Frames(1, 8f);
        Click(Store + "MoneyCoins/Items/MC_PACK_1000", 6);
        Assert.Equal("SUCESSFULLY PURCHASED", TakeMessage());
        Assert.Equal("2000 MC", Text(Store + "m_MoneyCoinsText"));

        Click(Store + "BattlePass", 6);
        Assert.Equal("SUCESSFULLY PURCHASED", TakeMessage());
        Assert.True(PlayFabManager.HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME));
        // The pass is owned now, so a second purchase is refused.
        Click(Store + "BattlePass");
        Assert.Equal("Already Owned", TakeMessage());
    }

    [Fact]
    public void LevelsGainedInAMatchShowTheirRewardsBackInTheMenu()
    {
        new Menu();
        var stats = new BattlepassInstanceStats(PlayfabKeys.TMP_BATTLE_PASS_NAME);
        // 4800 XP is exactly the first level's need, and levelling needs more than that, so the
        // level stays 0.
        stats.AddXP(4800);
        Assert.Equal(0u, stats.level);
        // 25800 XP in all reaches level 5 with 788 left over.
        stats.AddXP(21000);
        Assert.Equal((5u, 788u), (stats.level, stats.xp));
        PlayFabTitle.SetEntityObject(PlayfabKeys.BATTLE_PASS_ENTITY_OBJECT_KEY, JsonUtility.ToJson(new BattlepassStats(stats.passName) { IntanceStats = new[] { stats } }));

        // The match's end asks the menu to fetch the stats again; rewards wait 4.5 s.
        PhotonServerConnector.RetrieveStats = true;
        SceneManager.LoadScene(0);
        Frames(10);
        // Two 5 s frames cover the 4.5 s wait before rewards show.
        Frames(2, 5f);
        // Displayed levels are one more than the stored ones: stored 0 → LVL 1, stored 5 → LVL 6.
        Assert.Equal("LVL 1 > LVL 6", Text("MainMenu/PhotonServerConnector/EndScreenBattlepassPreview/m_LevelText"));
        // Level 1 is premium and skipped; levels past the pass's last reward nothing.
        const string popUp = "MainMenu/PhotonServerConnector/ItemPopup/Panel/";
        Assert.Equal("LVL 3", Text(popUp + "SubHeader"));
        Assert.Equal("Robot", SceneBuilder.Find(popUp + "Items").GetComponentsInChildren<RecievedItemUI>().Single().itemText.text);
        Click(popUp + "Close");
        // Each close brings up the next level's pop-up, in order.
        Assert.Equal("LVL 5", Text(popUp + "SubHeader"));
        Click(popUp + "Close");
        Assert.Equal("LVL 6", Text(popUp + "SubHeader"));
        Assert.Empty(SceneBuilder.Find(popUp + "Items").GetComponentsInChildren<RecievedItemUI>());
    }
}
