using System.Linq;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rules of the game's own menu-side classes, through the calls the menu code makes.
public class MenuRulesTests
{
    /// <summary>
    /// These count how many times each scene's builder ran.
    /// </summary>
    int m_MenuBuilds;
    int m_GameBuilds;

    public MenuRulesTests()
    {
        EngineHost.Reset();
        // Build index 0 is the menu and 1 is the game. A builder runs on every load of its scene.
        SceneManager.RegisterScene("MainMenu", 0, () => { m_MenuBuilds++; BuildCanvas(); });
        SceneManager.RegisterScene("Game", 1, () => { m_GameBuilds++; new GameObject("Reload").AddComponent<ReloadScene>(); });
    }

    // The scene's canvas: the singleton with its message box, a text and a dismiss button on the box.
    static Button BuildCanvas()
    {
        var canvas = new GameObject("GlobalCanvas", typeof(RectTransform));
        // The canvas stays inactive while its fields are wired. The box starts hidden until a
        // message is queued.
        canvas.SetActive(false);
        var box = new GameObject("MessageBox", typeof(RectTransform));
        box.transform.SetParent(canvas.transform, false);
        box.SetActive(false);
        var messageBox = canvas.AddComponent<UIMessageBox>();
        var dismiss = box.AddComponent<Button>();
        SceneBuilder.Set(messageBox, "m_Box", box);
        SceneBuilder.Set(messageBox, "m_Text", box.AddComponent<TextMeshProUGUI>());
        SceneBuilder.Set(messageBox, "m_DismissButton", dismiss);
        canvas.AddComponent<GlobalCanvasSingleton>().UIMessageBox = messageBox;
        canvas.SetActive(true);
        // The text and the button both sit on the box, so the button's object is the box itself.
        return dismiss;
    }

    [Fact]
    public void MessageBoxShowsOneMessageAtATimeAndRunsItsCallbackOnDismiss()
    {
        Button dismiss = BuildCanvas();
        UIMessageBox box = GlobalCanvasSingleton.Instance.UIMessageBox;
        TextMeshProUGUI text = dismiss.GetComponent<TextMeshProUGUI>();
        box.QueueMessage(ErrorMessages.FAILED_PLAYFAB_LOGIN, Application.Quit);
        // Only the first message is shown. The second waits, and the quit callback waits for a
        // dismiss.
        box.QueueMessage("second");
        Assert.Equal(ErrorMessages.FAILED_PLAYFAB_LOGIN, text.text);
        Assert.False(Application.isQuitRequested);

        dismiss.onClick.Invoke();
        Assert.True(Application.isQuitRequested);
        Assert.Equal("second", text.text);
        // The box stays open while messages are queued.
        Assert.True(dismiss.gameObject.activeSelf);

        dismiss.onClick.Invoke();
        // After the last message the box hides, and a new message opens it again.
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
        // Unity's == reports a destroyed object as null, so the old instance is gone after the
        // reload.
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
        // The menu was built twice, yet only the first canvas survives as the singleton.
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
        // Empty slots are written as NULL&-1. Each slot is id&index, and slots are joined with
        // '|'.
        Assert.Equal("NULL&-1|CLOTHING_SUNGLASSES&3|NULL&-1|CLOTHING_JEANS&0|NULL&-1", drip);
        Assert.Equal(("CLOTHING_SUNGLASSES", 3), PlayFabManager.ConvertToItemIDFromDripString(drip)[1]);

        var fresh = new GameObject("Fresh").AddComponent<CharacterGearHandler>();
        fresh.AttachGear(PlayFabManager.ConvertFromDripString(drip));
        Assert.Equal(worn.GetAllGearIndices(), fresh.GetAllGearIndices());
        // Without saved drip, the result is two empty indices.
        Assert.Equal(new[] { -1, -1 }, PlayFabManager.ConvertFromDripString(null));
    }

    [Fact]
    public void BattlepassItemsTakeTheirKindFromTheIdAndThePassWritesBackItsTitleData()
    {
        var pass = ScriptableObject.CreateInstance<Battlepass>();
        pass.Levels = new[]
        {
            new Battlepass.BattlePassLevel { free = true, Items = new[] { new Battlepass.Item("CLOTHING_HOODIE"), new Battlepass.Item("MC_500") } },
            new Battlepass.BattlePassLevel { Items = new[] { new Battlepass.Item("SET_STREETWEAR"), new Battlepass.Item("VOICE_ROBOT"), new Battlepass.Item("PARROT_GOLDEN") } },
        };
        // Free levels are prefixed F and premium levels P. Items are joined with '&' and levels
        // with '|'.
        Assert.Equal("FCLOTHING_HOODIE&MC_500|PSET_STREETWEAR&VOICE_ROBOT&PARROT_GOLDEN", pass.GetBattlepassString());
        var kinds = new[] { Battlepass.Item.ItemType.ClothingItem, Battlepass.Item.ItemType.MoneyCoins, Battlepass.Item.ItemType.ItemPack, Battlepass.Item.ItemType.VoicePack, Battlepass.Item.ItemType.Equipable };
        // The kind comes from the id prefix: CLOTHING_, MC_, SET_, VOICE_, then anything else is
        // an equipable.
        Assert.Equal(kinds, pass.Levels.SelectMany(l => l.Items).Select(i => i.itemType));
        // For MC_ items the amount is the text after the prefix.
        Assert.Equal("500", pass.GetLevel(0).Items[1].moneyCoins);
        Assert.Equal("PARROT_GOLDEN", pass.GetLevel(1).Items[2].equipable.itemID);
    }

    [Fact]
    public void SavedCatchphraseIsWhatAnotherPlayerHears()
    {
        var client = new TABGPlayerClient("Bob", 1, 0, false, 0);
        // This is the voice before any saved catchphrase is read.
        Assert.Equal("VOICE_STANDARD", client.catchphraseVoice);
        PlayFabManager.SaveCatchphrase(new[] { "HELLO", "WINNER", "GOOD GAME" }, "VOICE_ROBOT", 1.25f);
        // Runs the upload: a post left pending keeps xunit waiting on its sync context after the test.
        EngineHost.RunFrame();
        client.AssignCatchphrase(PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY));
        Assert.Equal(new[] { "HELLO", "WINNER", "GOOD GAME" }, client.catchphraseWords);
        Assert.Equal("VOICE_ROBOT", client.catchphraseVoice);
        Assert.Equal(1.25f, client.catchphrasePitch);
    }

    [Fact]
    public void LeaderboardCacheMissesUntilThatCombinationIsStored()
    {
        var cache = new ThreeKeyDictionary<int, string, bool, string>();
        cache[1, "a", true] = "kills";
        Assert.Equal("kills", cache[1, "a", true]);
        // A combination that was never stored returns null rather than throwing.
        Assert.Null(cache[1, "a", false]);
    }
}
