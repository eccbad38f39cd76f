using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Landfall.Network;
using Landfall.StockMarket;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using static CoreRig;

// The main menu as the program builds it, on a fresh run: a new stand-in PlayFab title, the
// account classes' statics as the process starts them, and the user signed in through the menu.
// With newAccount false the stand-in title keeps its accounts: the program starts again for the same user.
sealed class Menu
{
    public Menu(bool signIn = true, bool newAccount = true)
    {
        EngineHost.Reset();
        if (newAccount)
        {
            PlayFabTitle.Reset();
        }
        FreshRun();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Frames(1);
        if (signIn)
        {
            Assert.True(Until(() => PhotonServerConnector.CACHED_BATTLE_PASS_STATS != null && PlayFabManager.GetWeeklyShopItems().Count > 0));
            Frames(5);
        }
    }

    // The account classes' statics as a new run of the program starts them (signed out).
    public static void FreshRun()
    {
        foreach (Type type in new[] { typeof(PlayFabManager), typeof(PhotonServerConnector), typeof(PlayFabStockMarketManager) })
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            {
                object value = f.GetValue(null);
                f.SetValue(null, value is ICollection ? Activator.CreateInstance(value.GetType()) : f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
        typeof(PlayFabManager).GetField("m_TABGStoreWrapper", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new TABGStoreWrapper(0));
        typeof(PlayFabManager).GetField("lastTriedBuying", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1000f);
    }

    public static bool Until(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Frames(1);
        }
        return done();
    }

    public static string Text(string path) => SceneBuilder.Find(path).GetComponent<TMP_Text>().text;

    // The user's click: the object's pointer-click handlers (a Button runs its onClick), then frames.
    public static void Click(string path, int frames = 3)
    {
        foreach (Component c in SceneBuilder.Components(SceneBuilder.Find(path)).Where(c => c is IPointerClickHandler))
        {
            ((IPointerClickHandler)c).OnPointerClick(new PointerEventData());
        }
        Frames(frames);
    }

    // The message box's text; null when it shows nothing.
    public static string Message()
    {
        return GlobalCanvasSingleton.Instance.UIMessageBox.transform.Find("m_Box").gameObject.activeSelf ? Text("GlobalCanvas/UIMessageBox/m_Box/m_Text") : null;
    }

    // The message box's text, dismissed; null when it shows nothing.
    public static string TakeMessage()
    {
        string message = Message();
        if (message != null)
        {
            Click("GlobalCanvas/UIMessageBox/m_Box/m_DismissButton", 1);
        }
        return message;
    }

    // What the stand-in title holds for the player, read as another client would.
    public static string ServerData(string key)
    {
        GetUserDataResult result = null;
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = PhotonServerConnector.PlayFabID }, r => result = r, null);
        Assert.True(Until(() => result != null));
        return result.Data.TryGetValue(key, out UserDataRecord record) ? record.Value : null;
    }

    public static int ServerCoins()
    {
        GetUserInventoryResult result = null;
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), r => result = r, null);
        Assert.True(Until(() => result != null));
        return result.VirtualCurrency[PlayfabKeys.MONEYCOINS_CURRENCY_KEY];
    }
}
