using System;
using System.Linq;
using System.Reflection;
using Landfall.Network;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rules of the game's own menu-side classes, through the calls the menu code makes.
public class MenuRulesTests
{
    int m_MenuBuilds;
    int m_GameBuilds;

    public MenuRulesTests()
    {
        EngineHost.Reset();
        SceneManager.RegisterScene("MainMenu", 0, () => { m_MenuBuilds++; BuildCanvas(); });
        SceneManager.RegisterScene("Game", 1, () => { m_GameBuilds++; new GameObject("Reload").AddComponent<ReloadScene>(); });
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    // The scene's canvas: the singleton with its message box, a text and a dismiss button on the box.
    static Button BuildCanvas()
    {
        var canvas = new GameObject("GlobalCanvas", typeof(RectTransform));
        canvas.SetActive(false);
        var box = new GameObject("MessageBox", typeof(RectTransform));
        box.transform.SetParent(canvas.transform, false);
        box.SetActive(false);
        var messageBox = canvas.AddComponent<UIMessageBox>();
        var dismiss = box.AddComponent<Button>();
        Set(messageBox, "m_Box", box);
        Set(messageBox, "m_Text", box.AddComponent<TextMeshProUGUI>());
        Set(messageBox, "m_DismissButton", dismiss);
        canvas.AddComponent<GlobalCanvasSingleton>().UIMessageBox = messageBox;
        canvas.SetActive(true);
        return dismiss;
    }

    [Fact]
    public void MessageBoxShowsOneMessageAtATimeAndRunsItsCallbackOnDismiss()
    {
        Button dismiss = BuildCanvas();
        UIMessageBox box = GlobalCanvasSingleton.Instance.UIMessageBox;
        TextMeshProUGUI text = dismiss.GetComponent<TextMeshProUGUI>();
        box.QueueMessage(ErrorMessages.FAILED_PLAYFAB_LOGIN, Application.Quit);
        box.QueueMessage("second");
        Assert.Equal(ErrorMessages.FAILED_PLAYFAB_LOGIN, text.text);
        Assert.False(Application.isQuitRequested);

        dismiss.onClick.Invoke();
        Assert.True(Application.isQuitRequested);
        Assert.Equal("second", text.text);
        Assert.True(dismiss.gameObject.activeSelf);

        dismiss.onClick.Invoke();
        Assert.False(dismiss.gameObject.activeSelf);
        box.QueueMessage("third");
        Assert.Equal("third", text.text);
        Assert.True(dismiss.gameObject.activeSelf);
    }

    [Fact]
    public void ReloadBuildsTheActiveSceneAgain()
    {
        SceneManager.LoadScene("Game");
        EngineHost.RunFrame();
        ReloadScene first = UnityEngine.Object.FindObjectOfType<ReloadScene>();
        first.Reload();
        EngineHost.RunFrame();
        Assert.Equal(2, m_GameBuilds);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(first == null);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ReloadScene>());
    }

    [Fact]
    public void BackToTheMenuKeepsTheFirstCanvasAndItsCopyRemovesItself()
    {
        SceneManager.LoadScene("MainMenu");
        EngineHost.RunFrame();
        GlobalCanvasSingleton canvas = GlobalCanvasSingleton.Instance;
        SceneManager.LoadScene(1);
        EngineHost.RunFrame();
        ReloadScene.LoadMenuSceneNow();
        EngineHost.RunFrame();
        Assert.Equal(2, m_MenuBuilds);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Same(canvas, UnityEngine.Object.FindObjectsOfType<GlobalCanvasSingleton>().Single());
        Assert.Same(canvas, GlobalCanvasSingleton.Instance);
    }

    [Fact]
    public void SavedDripDressesAFreshCharacterInTheSameGear()
    {
        var worn = new GameObject("Character").AddComponent<CharacterGearHandler>();
        worn.AttachGear(new[] { 1, 3, 3, 0 });
        PlayFabManager.SetDrip(worn.GetAllGearIndices());
        string drip = PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY);
        Assert.Equal("NULL&-1|CLOTHING_SUNGLASSES&3|NULL&-1|CLOTHING_JEANS&0|NULL&-1", drip);
        Assert.Equal(("CLOTHING_SUNGLASSES", 3), PlayFabManager.ConvertToItemIDFromDripString(drip)[1]);

        var fresh = new GameObject("Fresh").AddComponent<CharacterGearHandler>();
        fresh.AttachGear(PlayFabManager.ConvertFromDripString(drip));
        Assert.Equal(worn.GetAllGearIndices(), fresh.GetAllGearIndices());
        Assert.Equal(new[] { -1, -1 }, PlayFabManager.ConvertFromDripString(null));
    }

    [Fact]
    public void DownloadedBattlepassKeepsTheTitleDataLevelsAndItemKinds()
    {
        PlayFabTitle.Reset();
        var raw = new byte[1024];
        SteamUser.GetAuthSessionTicket(raw, raw.Length, out uint size);
        PlayFabClientAPI.LoginWithSteam(new LoginWithSteamRequest { SteamTicket = Convert.ToHexString(raw, 0, (int)size), CreateAccount = true }, _ => { }, null);
        Battlepass pass = null;
        PlayFabManager.GetBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME, p => pass = p);
        EngineHost.RunFrame();
        EngineHost.RunFrame();

        Assert.Equal("FMUSIC_DISCO|PCLOTHING_SUNGLASSES|FVOICE_ROBOT|PPARROT_GOLDEN", pass.GetBattlepassString());
        Assert.False(pass.GetLevel(1).free);
        Assert.Equal(Battlepass.Item.ItemType.ClothingItem, pass.GetLevel(1).Items[0].itemType);
        Assert.Equal(Battlepass.Item.ItemType.VoicePack, pass.GetLevel(2).Items[0].itemType);
        Assert.Equal(Battlepass.Item.ItemType.Equipable, pass.GetLevel(3).Items[0].itemType);
        Assert.Equal("500", new Battlepass.Item("MC_500").moneyCoins);
    }

    [Fact]
    public void SavedCatchphraseIsWhatAnotherPlayerHears()
    {
        System.IO.File.AppendAllText("/tmp/owntests-trace", "a\n");
        var client = new TABGPlayerClient("Bob", 1, 0, false, 0);
        System.IO.File.AppendAllText("/tmp/owntests-trace", "b\n");
        Assert.Equal("VOICE_STANDARD", client.catchphraseVoice);
        PlayFabManager.SaveCatchphrase(new[] { "HELLO", "WINNER", "GOOD GAME" }, "VOICE_ROBOT", 1.25f);
        System.IO.File.AppendAllText("/tmp/owntests-trace", "c\n");
        client.AssignCatchphrase(PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));
        System.IO.File.AppendAllText("/tmp/owntests-trace", "d " + string.Join(",", client.catchphraseWords) + client.catchphraseVoice + client.catchphrasePitch + "\n");
        Assert.Equal(new[] { "HELLO", "WINNER", "GOOD GAME" }, client.catchphraseWords);
        Assert.Equal("VOICE_ROBOT", client.catchphraseVoice);
        Assert.Equal(1.25f, client.catchphrasePitch);
        System.IO.File.AppendAllText("/tmp/owntests-trace", "e\n");
        EngineHost.RunFrame();
        System.IO.File.AppendAllText("/tmp/owntests-trace", "f\n");
    }

    [Fact]
    public void LeaderboardCacheMissesUntilThatCombinationIsStored()
    {
        var cache = new ThreeKeyDictionary<int, string, bool, string>();
        cache[1, "a", true] = "kills";
        Assert.Equal("kills", cache[1, "a", true]);
        Assert.Null(cache[1, "a", false]);
    }
}
