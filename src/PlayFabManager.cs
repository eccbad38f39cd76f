/*
 * Wraps the PlayFab client SDK in one static gateway for Steam sign-in, player data, stats, the
 * store catalog, purchases and battle pass progress, caching server answers in static dictionaries
 * and a store wrapper. LoginWithSteam sends a Steam auth ticket, and on success
 * OnSteamLoginSuccess starts independent async requests for stats, title data, player data, the
 * catalog and the inventory. The catalog callback then requests both shops, and the inventory
 * callback loads the battle pass and its stats. Other code subscribes by string key through
 * AddKeyAction, and response handlers fire the listeners for the keys they update. Purchases move
 * through StartPurchase, PayForPurchase and ConfirmPurchase, with the order id and the caller's
 * callback kept in static fields between those steps.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using System;
using System.Text;
using Steamworks;
using FMODUnity;
using System.Linq;
using Landfall.Network;
using PlayFab.DataModels;

public static class PlayFabManager
{
	/// <summary>
	/// Filled by GetBattlepassStats, either parsed from the player's entity object or created fresh
	/// for the current pass when that object key is absent.
	/// </summary>
	private static BattlepassStats m_battlepassStats;
	/// <summary>
	/// Assigned only in OnSteamLoginSuccess, so it holds the ticket that actually signed in: the
	/// hex string sent to PlayFab and the raw bytes passed on to the Epic SDK.
	/// </summary>
	public static (string steamTicket, byte[] rawData) SteamTicket { get; private set; }

	/// <summary>
	/// Maps a data key to a multicast delegate of listeners; handlers across this class invoke the
	/// entry for each key they refresh, so one key can notify many subscribers.
	/// </summary>
	private static Dictionary<string, System.Action> m_OnKeyUpdatedAction = new Dictionary<string, System.Action>();

	//Should be only invoked from here
	public static void ClearKeyActions()
	{
		// Swaps in a new dictionary, which drops every listener for every key in one step.
		m_OnKeyUpdatedAction = new Dictionary<string, System.Action>();
	}

	public static void RemoveKeyAction(string key, System.Action a)
	{
		if (m_OnKeyUpdatedAction.ContainsKey(key))
		{
			LandLog.Log("Removing action for key: " + key);
			// Removing the last delegate leaves the key mapped to null instead of deleting it,
			// which is why every invoke site uses ?.Invoke.
			m_OnKeyUpdatedAction[key] -= a;
		}
	}

	public static void AddKeyAction(string key, System.Action a)
	{
		LandLog.Log("Adding action for key: " + key);
		if (m_OnKeyUpdatedAction.ContainsKey(key))
		{
			// Delegate combination, so adding the same action twice makes it run twice per update.
			m_OnKeyUpdatedAction[key] += a;
		}
		else
		{
			m_OnKeyUpdatedAction.Add(key, a);
		}
	}

	/// <summary>
	/// Rebuilt from scratch on each OnGetStats, so stats the server stops returning disappear from
	/// it.
	/// </summary>
	private static Dictionary<PlayFabStats, int> m_CurrentStats = new Dictionary<PlayFabStats, int>();
	/// <summary>
	/// Merged from both the editable and the read-only user data responses and from the local
	/// setters; GetPlayerTitleData reads from here, never from the server.
	/// </summary>
	private static Dictionary<string, string> m_CurrentPlayerTitleData = new Dictionary<string, string>();
	/// <summary>
	/// Written by AddTitleData and GetIpData; AddTitleData compares against it to decide whether a
	/// value changed.
	/// </summary>
	private static Dictionary<string, string> m_CurrentTitleData = new Dictionary<string, string>();
	/// <summary>
	/// Holds coins, owned gear, voices, equipables and battle passes, plus the shop lists; the
	/// inventory and store callbacks fill it.
	/// </summary>
	private static TABGStoreWrapper m_TABGStoreWrapper = new TABGStoreWrapper(0);
	/// <summary>
	/// Ids of purchases in flight: PurchaseItem adds one, and a confirm or any error clears the
	/// whole list, not only that id.
	/// </summary>
	public static List<string> CurrentlyTryingToBuy = new List<string>();

	#region OWNERSHIP + STRING VALIDATION
	public static bool ValidateOwnerShipItem(string itemID)
	{
		// Checks gear, then catchphrase voices, then battle passes, and returns true at the first
		// set that contains the id.
		var currencyItem = m_TABGStoreWrapper.DoesOwnItem(itemID);
		if (currencyItem)
		{
			return currencyItem;
		}

		currencyItem = m_TABGStoreWrapper.DoesOwnCatchPhraseVoice(itemID);
		if (currencyItem)
		{
			return currencyItem;
		}

		currencyItem = m_TABGStoreWrapper.DoesOwnBattlePass(itemID);
		if (currencyItem)
		{
			return currencyItem;
		}

		return false;
	}
	#endregion

	#region STEAM LOGIN
	private static (string steamTicket, byte[] rawData) m_currentSteamTicket;

	static (string tickeStrring, byte[] rawData) GetSteamAuthTicket()
	{
		// 1024 bytes is the buffer handed to Steam; it is shrunk to the size Steam reports right
		// after.
		var _rawData = new byte[1024];
		// Cancels the previously issued ticket before asking for a new one, so only the newest
		// ticket stays active.
		SteamUser.CancelAuthTicket(m_Ticket);

		m_Ticket = SteamUser.GetAuthSessionTicket(_rawData, _rawData.Length, out uint newTicketSize);
		Array.Resize(ref _rawData, (int)newTicketSize);
		var sb = new StringBuilder();
		// Each byte becomes two lowercase hex digits, so a ticket of N bytes gives a string of 2N
		// characters; a byte of 10 becomes "0a".
		foreach (var b in _rawData)
			sb.AppendFormat("{0:x2}", b);

		return (sb.ToString(), _rawData);
	}
	/// <summary>
	/// Limit for _LOGIN_ATTEMPTS; the check uses greater-than, so it allows one more request than
	/// this number.
	/// </summary>
	private static readonly int _MAX_LOGIN_ATTEMPTS = 10;
	private static int _LOGIN_ATTEMPTS = 0;

	private static HAuthTicket m_Ticket;
	public static void LoginWithSteam()
	{
		LandLog.Log("Logging LoginWithSteam");
		// The ticket is taken only on the first attempt; retries from OnSteamLoginFailure reuse
		// the same ticket.
		if (_LOGIN_ATTEMPTS == 0)
		{
			m_currentSteamTicket = GetSteamAuthTicket();
		}

		// Counter 0 through 10 all pass and are incremented, so up to 11 login requests go out;
		// the 12th call sees 11 and shows the failure message, which quits on close.
		if (_LOGIN_ATTEMPTS > _MAX_LOGIN_ATTEMPTS)
		{
			GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(ErrorMessages.FAILED_PLAYFAB_LOGIN, Application.Quit);
			return;
		}
		_LOGIN_ATTEMPTS++;

		if (string.IsNullOrEmpty(PlayFabSettings.staticSettings.TitleId))
			throw new Exception("Invalid titleID!");

		// CreateAccount lets a first-time Steam user get a new PlayFab account instead of an
		// error.
		PlayFabClientAPI.LoginWithSteam(new LoginWithSteamRequest()
		{
			SteamTicket = m_currentSteamTicket.Item1,
			CreateAccount = true
		}, OnSteamLoginSuccess, OnSteamLoginFailure);
	}

	static void OnSteamLoginSuccess(LoginResult result)
	{
		LandLog.LogError("Login to playfab with Steam! " + result.PlayFabId);
		SteamTicket = m_currentSteamTicket;
		var sdk = UnityEngine.Object.FindObjectOfType<EOSSDKComponent>();
		sdk.InitEpicSDK(SteamTicket.rawData);
		// Steam purchase callbacks are hooked only after a successful login, since confirming an
		// order needs a signed-in client.
		SetupSteamCallbacks();
		PhotonServerConnector.SetPlayfabAccountInfo(result.PlayFabId, result.EntityToken.Entity);
		CheckSteamUserType();
		// These requests all run async and independently, so their callbacks can arrive in any
		// order.
		GetStats();

		GetTitleData();
		GetPlayerTitleData();
		GetPlayerTitleReadOnlyData();
		ShowCatalog();
		// The inventory is loaded first so HasPremiumBattlepass sees the owned passes; after the
		// premium check, the pass and its stats are fetched.
		GetPlayerInventory(() =>
		{
			if (PlayFabManager.HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME))
			{
				CheckBattlepassPremiumItems(() => GetPlayerInventory());
			}

			GetBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME, OnGotBattlepassSuccessful);
			GetBattlepassStats(PhotonServerConnector.EntityKey);
		});
	}

	static void OnGotBattlepassSuccessful(Battlepass pass)
	{
		string key = pass.battlepassKey;
		// Removing first lets a fresh download replace an older copy of the same pass instead of
		// Dictionary.Add throwing.
		if (m_TABGStoreWrapper.DownloadedBattlepasses.ContainsKey(key))
		{
			m_TABGStoreWrapper.DownloadedBattlepasses.Remove(key);
		}

		m_TABGStoreWrapper.DownloadedBattlepasses.Add(key, pass);

		LandLog.Log("Downloaded battlepass " + key + " - " + pass.GetBattlepassString(), pass);
	}

	private static void SetupSteamCallbacks()
	{
		// Registered once: a later sign-in (WakeUpPlayFab signs in again) must not confirm each order twice.
		m_SteamMicroTxnResponse ??= Callback<MicroTxnAuthorizationResponse_t>.Create(OnSteamMicroTransactionResponse);
	}

	private static Callback<MicroTxnAuthorizationResponse_t> m_SteamMicroTxnResponse;

	static void OnSteamMicroTransactionResponse(MicroTxnAuthorizationResponse_t param)
	{
		// The stored purchase callback stays set, so the confirm below reports back to the caller
		// that started the purchase, paid or not.
		var orderID = param.m_ulOrderID;
		LandLog.Log("OnSteamMicroTransactionResponse isOK? " + param.m_bAuthorized.ToString() + " " +
								"STEAM Order ID: " + orderID.ToString() + " " +
								"PLAYFAB ORDERID: " + m_OrderID);
		// Confirms the PlayFab order saved in OnPurchaseItem; the Steam order id is only logged,
		// so this confirms whichever order was started last.
		PlayFabClientAPI.ConfirmPurchase(new ConfirmPurchaseRequest()
		{
			OrderId = m_OrderID
		}, OnConfirmPurchase, OnConfirmPurchaseError);
	}

	private static string m_OrderID; //TEMP PLAYFAB ORDER ID

	private static void OnConfirmPurchase(ConfirmPurchaseResult obj)
	{
		// Reads the first returned item, so a confirmed purchase is expected to return at least
		// one item.
		LandLog.Log("Purchased the item: " + obj.Items[0].DisplayName + " On: " + obj.PurchaseDate.ToShortTimeString());
		CurrentlyTryingToBuy.Clear();
		m_cachedPurchageCallback?.Invoke(true, "SUCESSFULLY PURCHASED");
		// Refreshing the inventory updates the coin balance and ownership sets, and fires their
		// key listeners.
		GetPlayerInventory();
	}

	private static void OnConfirmPurchaseError(PlayFabError obj)
	{
		CurrentlyTryingToBuy.Clear();
		m_cachedPurchageCallback?.Invoke(false, "failed to purchase " + obj.ErrorMessage);
		LandLog.LogError("There was an error confirming the purchase: " + obj.ErrorMessage);
	}

	private static void OnSteamLoginFailure(PlayFabError error)
	{
		LandLog.LogError(error.GenerateErrorReport());
		// Each failure starts the next attempt right away; the counter in LoginWithSteam ends the
		// loop.
		LoginWithSteam();
	}
	#endregion

	#region Cloud function
	/// <summary>
	/// The parameter object is serialised by the SDK as the cloud function's arguments; results and
	/// errors go straight to the caller's handlers.
	/// </summary>
	public static void RunCloudScript(string functionName, object parameter, Action<ExecuteCloudScriptResult> onSuccess, Action<PlayFabError> onError)
	{
		var request = new ExecuteCloudScriptRequest
		{
			FunctionName = functionName,
			FunctionParameter = parameter
		};

		PlayFabClientAPI.ExecuteCloudScript(request, onSuccess, onError);
	}
	#endregion

	#region TAG playertype
	public static void CheckSteamUserType()
	{
		// The server function receives the Steam id as a string and may grant items, so the
		// inventory is reloaded after it succeeds.
		RunCloudScript("handlePlayerTypeRewards", new { steamID = SteamUser.GetSteamID().ToString() },
				(ExecuteCloudScriptResult result) =>
				{
					LandLog.Log(result.FunctionName + " Logs: ");

					var logs = result.Logs;
					foreach (var item in logs)
					{
						LandLog.Log(item.Message);
					}

					GetPlayerInventory();
				}, (PlayFabError error) =>
				{
					LandLog.Log(error.GenerateErrorReport());
				});
	}
	#endregion

	#region batle pass
	public static void CheckBattlepassPremiumItems(System.Action onComplete)
	{
		// Loops while the cloud function returns 1, calling itself again; any other integer calls
		// onComplete, and a result that does not parse as an integer calls neither.
		RunCloudScript(PlayfabKeys.ON_BATTLE_PASS_PURCHASE_CLOUDSCRIPT, new { passName = PlayfabKeys.TMP_BATTLE_PASS_NAME },
				(ExecuteCloudScriptResult scriptResult) =>
				{
					var result = scriptResult.FunctionResult;

					if (int.TryParse(result.ToString(), out int success))
					{
						if (success == 1)
						{
							CheckBattlepassPremiumItems(onComplete);
							return;
						}
						else
						{
							onComplete?.Invoke();
						}
					}
				}, null);
	}
	#endregion

	#region LEADERBOARDS
	public static void GetLeaderboard(string statName, System.Action<GetLeaderboardResult> onResult, System.Action<PlayFabError> onError)
	{
		// Asks for the top 10 entries of the named statistic.
		PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
		{
			MaxResultsCount = 10,
			StatisticName = statName
		}, onResult, onError);
	}

	#endregion

	#region SHOP
	public static List<CatalogItem> GetThriftShopItems()
	{
		// Returns the wrapper's list itself, so callers see later updates to it.
		return m_TABGStoreWrapper.ThriftShopItems;
	}

	public static List<CatalogItem> GetWeeklyShopItems()
	{
		return m_TABGStoreWrapper.WeeklyShopItems;
	}

	public static List<CatalogItem> GetMoneyCoinPacks()
	{
		return m_TABGStoreWrapper.MoneyCoinPacks;
	}

	public static int GetPlayerMoneyCoins()
	{
		if (m_TABGStoreWrapper == null)
		{
			return 0;
		}

		return m_TABGStoreWrapper.MoneyCoins;
	}

	public static List<string> GetPlayerOwnedCatchphraseVoices()
	{
		// The free default voices come first and owned ones are appended, so an id in both sets
		// appears twice.
		List<string> defaultIds = new List<string>();
		defaultIds.AddRange(CatchPhraseBank.GetDefaultFreeVoices());

		if (m_TABGStoreWrapper == null) return defaultIds;

		defaultIds.AddRange(m_TABGStoreWrapper.OwnedCatchPhraseVoices);

		return defaultIds;
	}

	public static Battlepass GetDownloadedBattlePass(string battlepassName)
	{
		// Returns null until OnGotBattlepassSuccessful has stored a pass under this name.
		if (m_TABGStoreWrapper.DownloadedBattlepasses.ContainsKey(battlepassName))
		{
			return m_TABGStoreWrapper.DownloadedBattlepasses[battlepassName];
		}

		return null;
	}

	public static List<GearDataEntry> GetPlayerOwnedItems(Gear.GearType gType)
	{
		if (m_TABGStoreWrapper == null)
		{
			return new List<GearDataEntry>();
		}

		return m_TABGStoreWrapper.GetGearByType(gType);
	}

	public static void GetBattlepass(string passName, System.Action<Battlepass> onDownloadComplete)
	{
		// Pass content lives in title data under "<passName>_ITEMS".
		var request = new GetTitleDataRequest
		{
			Keys = new List<string> { $"{passName}_ITEMS" }
		};

		Battlepass InitializeBattlepass(GetTitleDataResult tileDataResult)
		{
			var battlepass = ScriptableObject.CreateInstance<Battlepass>();
			battlepass.battlepassKey = passName;
			List<Battlepass.BattlePassLevel> levels = new List<Battlepass.BattlePassLevel>();

			var result = tileDataResult.Data[passName + "_ITEMS"];
			LandLog.Log("[battle pass data] Got battle pass data: " + result);
			// Levels are split on '|', and within a level items are split on '&' after one leading
			// flag character; "Fa&b|Xc" gives level 0 free with items a and b, and level 1 not
			// free with item c.
			string[] levelArray = result.Split(new char[] { '|' });

			for (int i = 0; i < levelArray.Length; i++)
			{
				Battlepass.BattlePassLevel level = new Battlepass.BattlePassLevel();
				List<Battlepass.Item> items = new List<Battlepass.Item>();

				string full = (string)levelArray[i];
				char freeChar = full[0];
				string full_wo_bool = full.Remove(0, 1);
				// Only an 'F' flag marks a free level; any other character means the level is not
				// free.
				bool isFree = (freeChar == 'F');
				level.free = isFree;

				string[] itemArray = full_wo_bool.Split(new char[] { '&' });
				foreach (var itemID in itemArray)
				{
					var item = new Battlepass.Item(itemID);
					items.Add(item);
				}

				level.Items = items.ToArray();
				levels.Add(level);
			}

			battlepass.Levels = levels.ToArray();
			return battlepass;
		}


		PlayFabClientAPI.GetTitleData(request, (result) =>
		{
			// The pass is built inside the success callback, so onDownloadComplete runs only after
			// the data arrives and never on error.
			onDownloadComplete?.Invoke(InitializeBattlepass(result));
		}, error => LandLog.LogError($"[battle pass data] Failed to retrieve battle pass title data {passName}: {error.ErrorMessage}"));
	}

	public static void GetBattlepassStats(PlayFab.DataModels.EntityKey entityKey)
	{
		// An entity token is requested before calling the Data API, which needs entity
		// authentication.
		PlayFabAuthenticationAPI.GetEntityToken(new PlayFab.AuthenticationModels.GetEntityTokenRequest
		{

		}, (response) =>
		{
			PlayFabDataAPI.GetObjects(new GetObjectsRequest
			{
				Entity = entityKey
			}, (response) =>
			{
				// required cause the pass datas may not be creted in the first place, that's y i check it from contains not from the class value
				if (response.Objects.ContainsKey(PlayfabKeys.BATTLE_PASS_ENTITY_OBJECT_KEY))
				{
					// A present key with a null value leaves the previous stats untouched; an
					// absent key means the player has no stored progress yet.
					var objResult = response.Objects[PlayfabKeys.BATTLE_PASS_ENTITY_OBJECT_KEY];
					if (objResult != null)
					{
						m_battlepassStats = JsonUtility.FromJson<BattlepassStats>(objResult.DataObject.ToString());
						LandLog.Log("loaded battlepass stats from playfab: " + objResult.DataObject.ToString());
					}
				}
				else
				{
					m_battlepassStats = new BattlepassStats(PlayfabKeys.TMP_BATTLE_PASS_NAME);
				}

				var pass = m_battlepassStats.GetPass(PlayfabKeys.TMP_BATTLE_PASS_NAME);

				// Compares with the stats cached from the previous load to find the levels gained
				// since then.
				if (PhotonServerConnector.CACHED_BATTLE_PASS_STATS != null)
				{
					if (pass.passName == PhotonServerConnector.CACHED_BATTLE_PASS_STATS.passName)
					{
						var cachedLevel = PhotonServerConnector.CACHED_BATTLE_PASS_STATS.level;
						var finalLevel = pass.level;
						var diff = finalLevel - cachedLevel;
						if (diff > 0)
						{
							var downloadedBattlepass = PlayFabManager.GetDownloadedBattlePass(pass.passName);
							// With a cached level of 3 and a new level of 5, levels 4 and 5 are
							// checked, and each one queues a reward popup if it is free or the
							// premium pass is owned.
							for (uint i = cachedLevel + 1; i <= finalLevel; i++)
							{
								var item = downloadedBattlepass.GetLevel(i);
								if (item.free || PlayFabManager.HasPremiumBattlepass(PlayfabKeys.TMP_BATTLE_PASS_NAME))
								{
									LandLog.Log($"Leveled up. Fetching rewards for level: {i}   :   {item.ToString()} ");

									PhotonServerConnector.Instance.EnqueRewardUI(item, i, "BATTLEPASS LEVEL UP", 4.5f);
								}
							}
						}
					}
				}

				// The fresh stats become the new baseline, so the same level-ups are not announced
				// again on the next load.
				PhotonServerConnector.UpdateBattlepassUI(pass);
				PhotonServerConnector.CACHED_BATTLE_PASS_STATS = pass;

			}, (PlayFabError error) =>
			{
				LandLog.LogError("Failed to get entity objects: " + error.ErrorMessage);
			});

		}, (PlayFabError error) =>
		{
			LandLog.LogError("Failed to get Entity token request: " + error.ErrorMessage);
		});
	}

	public static bool HasPremiumBattlepass(string passName)
	{
		// Ownership comes from BATTLE_PASS inventory items, so this is false until the inventory
		// has loaded.
		return m_TABGStoreWrapper.OwnedBattlepasses.Contains(passName);
	}
	#endregion

	#region player inventory

	public static void GetPlayerInventory(System.Action onComplete = null)
	{
		PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), (result) =>
		{
			// The inventory is processed before onComplete, so the callback sees updated ownership
			// and coins.
			OnPlayerGetInventory(result);
			onComplete?.Invoke();

		}, OnPlayerGetInventoryError);
	}

	private static void OnPlayerGetInventoryError(PlayFabError error)
	{
		LandLog.Log("There was an error loading player inventory data " + error.ErrorMessage);
	}

	private static void OnPlayerGetInventory(GetUserInventoryResult obj)
	{
		// A missing money coin entry is logged and the balance is set to 0.
		int mc = 0;
		if (obj.VirtualCurrency.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY))
		{
			mc = obj.VirtualCurrency[PlayfabKeys.MONEYCOINS_CURRENCY_KEY];
		}
		else
		{
			LandLog.LogError("Player have no money coin value");
		}

		m_TABGStoreWrapper.SetMoneyCoins(mc);

		var itemDB = GearDatabase.Instance;
		var catchPhraseDB = CatchPhraseBank.Instance;

		LandLog.Log("GetUserInventory SUCCESS: ");

		foreach (var item in obj.Inventory)
		{
			// Items are sorted by ItemClass; classes not listed here are ignored.
			switch (item.ItemClass)
			{
				case "Clothing":
					// checking if gear item is good
					if (itemDB.TryGetGearItemFromItemInstance(item, out GearDataEntry gearItem))
					{
						// Gear is recorded only when the gear database resolves the instance to a
						// known entry.
						m_TABGStoreWrapper.AddOwnedGearItem(item.ItemId, gearItem);
					}
					break;

				case "CatchPhraseVoice":
					m_TABGStoreWrapper.AddOwnedCatchPhraseVoice(item.ItemId);
					break;

				case "Parrot":
					m_TABGStoreWrapper.AddOwnedEquipable(item.ItemId, EquipableType.Parrot);
					break;

				case "Music":
					m_TABGStoreWrapper.AddOwnedEquipable(item.ItemId, EquipableType.Music);
					break;

				case "BATTLE_PASS":
					m_TABGStoreWrapper.AddOwnedBattlepass(item.ItemId);
					break;

				default:
					break;
			}
		}

		// Some equipables are default and are never inventory items
		if (!m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Music].ContainsKey(PlayfabKeys.STANDARD_MUSIC))
		{
			// Standard music and parrot are added after the inventory pass, so they are always
			// listed as owned.
			m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Music].Add(PlayfabKeys.STANDARD_MUSIC, EquipableDatabase.GetItem(PlayfabKeys.STANDARD_MUSIC, EquipableType.Music));
		}
		if (!m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Parrot].ContainsKey(PlayfabKeys.STANDARD_PARROT))
		{
			m_TABGStoreWrapper.OwnedEquipableItems[EquipableType.Parrot].Add(PlayfabKeys.STANDARD_PARROT, EquipableDatabase.GetItem(PlayfabKeys.STANDARD_PARROT, EquipableType.Parrot));
		}

		// Listeners run only after all ownership data is stored, so they read a complete
		// inventory.
		if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY))
		{
			m_OnKeyUpdatedAction[PlayfabKeys.MONEYCOINS_CURRENCY_KEY]?.Invoke();
		}

		if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.PLAYER_INVENTORY_GOT_KEY))
		{
			m_OnKeyUpdatedAction[PlayfabKeys.PLAYER_INVENTORY_GOT_KEY]?.Invoke();
		}
	}

	public static void ShowCatalog()
	{
		GetCatalogItemsRequest cRequest = new GetCatalogItemsRequest
		{
			CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY,
		};

		// The catalog version selects which PlayFab catalog the store items belong to.
		PlayFabClientAPI.GetCatalogItems(cRequest, OnCatalogRecieved, OnGetCatalogError);
	}
	private static void OnGetCatalogError(PlayFabError error)
	{
		LandLog.LogError("There was an error while retrieving catalog " + error.ErrorMessage);
	}


	private static void OnStoreRecievedError(PlayFabError error)
	{
		LandLog.Log("StoreRecievedError: " + error.ErrorMessage);
	}

	private static void OnFeauturedShopRecieved(GetStoreItemsResult result)
	{
		var store = result.Store;
		List<CatalogItem> items = new List<CatalogItem>();

		foreach (var item in store)
		{
			var id = item.ItemId;
			// Store items are resolved through the catalog dictionary; an id missing there adds a
			// null entry to the list.
			var catalogItem = GetCatalogItemFromStoreID(id);
			items.Add(catalogItem);
		}

		m_TABGStoreWrapper.AddFeauturedShopItems(items);
		if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.FEATUREDSHOP_GOTTEN_KEY))
			m_OnKeyUpdatedAction[PlayfabKeys.FEATUREDSHOP_GOTTEN_KEY]?.Invoke();
	}

	/// <summary>
	/// Shop Items are defined as content in playfab store
	/// </summary>
	/// <param name="result"></param>
	private static void OnThriftShopRecieved(GetStoreItemsResult result)
	{
		var store = result.Store;
		List<CatalogItem> items = new List<CatalogItem>();
		foreach (var item in store)
		{
			var id = item.ItemId;
			var catalogItem = GetCatalogItemFromStoreID(id);
			items.Add(catalogItem);
		}

		LandLog.Log("Adding: " + items.Count + " Items to the thrift Store");

		m_TABGStoreWrapper.AddThriftShopItems(items);
		if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.THRIFTSHOP_GOTTEN_KEY))
			m_OnKeyUpdatedAction[PlayfabKeys.THRIFTSHOP_GOTTEN_KEY]?.Invoke();
	}

	//Items are defined as catalog.
	static List<CatalogItem> m_ItemsInShop = new List<CatalogItem>();
	static Dictionary<string, CatalogItem> m_ItemsDicInShop = new Dictionary<string, CatalogItem>();
	private static void OnCatalogRecieved(GetCatalogItemsResult obj)
	{
		// Rebuilt on each catalog load; Dictionary.Add throws if two catalog items share an
		// ItemId.
		m_ItemsDicInShop = new Dictionary<string, CatalogItem>();
		System.Text.StringBuilder sb = new StringBuilder();
		sb.AppendLine($"Playfab catalog retrieved: {obj.Catalog.Count} Items");
		sb.AppendLine("");

		foreach (var item in obj.Catalog)
		{
			sb.AppendLine("Item:\t" + item.DisplayName);
			m_ItemsDicInShop.Add(item.ItemId, item);
		}

		LandLog.Log(sb.ToString());

		m_ItemsInShop = obj.Catalog;
		// Money packs are the catalog items whose class matches the money coin class key.
		m_TABGStoreWrapper.AddMoneyPacks(obj.Catalog.Where(item => item.ItemClass == PlayfabKeys.MONEYCOINS_PLAYFAB_CLASS_KEY).ToList());
		// Shops are requested only here, after the catalog dictionary is filled, because their
		// items are looked up in it.
		GetShops();
	}

	public static void GetShops()
	{

		GetStoreItemsRequest thriftShopRequest = new GetStoreItemsRequest
		{
			StoreId = PlayfabKeys.THRIFTSHOP_PLAYFAB_STORE_ID_KEY,
			CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY
		};
		PlayFabClientAPI.GetStoreItems(thriftShopRequest, OnThriftShopRecieved, OnStoreRecievedError);

		GetStoreItemsRequest featuredShopRequest = new GetStoreItemsRequest
		{
			StoreId = PlayfabKeys.FEATURED_PLAYFAB_STORE_ID_KEY,
			CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY
		};
		PlayFabClientAPI.GetStoreItems(featuredShopRequest, OnFeauturedShopRecieved, OnStoreRecievedError);
	}

	public static CatalogItem GetCatalogItemFromStoreID(string id)
	{
		// Returns null for ids not in the last loaded catalog, including before any catalog has
		// arrived.
		if (!m_ItemsDicInShop.ContainsKey(id))
		{
			return null;
		}

		return m_ItemsDicInShop[id];
	}

	/// <summary>
	/// Overwritten by each PurchaseItem call that passes the checks; the pay and confirm handlers
	/// report to it, so only the latest purchase is answered.
	/// </summary>
	static Action<bool, string> m_cachedPurchageCallback;
	/// <summary>
	/// Starting at -1000 keeps the 8-second cooldown from blocking a money pack bought right after
	/// launch.
	/// </summary>
	static float lastTriedBuying = -1000f;

	#region PURCHASE
	public static void PurchaseItem(string itemID, Action<bool, string> callback = null)
	{
		// An owned item is refused at once, and the callback hears "Already Owned".
		if (ValidateOwnerShipItem(itemID))
		{
			callback?.Invoke(false, "Already Owned");
			LandLog.LogError("No purchase DOes already own item");
			return;
		}

		// The timestamp is set by every purchase but checked only for money packs: after a
		// purchase at 100 s, a money pack at 105 s returns here because 105 < 108, without calling
		// the callback.
		if (Time.realtimeSinceStartup < lastTriedBuying + 8 && itemID.Contains("MC_PACK"))
		{
			LandLog.LogError("Trying to buy Money Coins when on cooldown");
			return;
		}

		// Stored before the request, so the async handlers of this order can report back to this
		// caller.
		m_cachedPurchageCallback = callback;

		LandLog.Log("Purchasing item in shop: " + itemID);
		ItemPurchaseRequest req = new ItemPurchaseRequest
		{
			Annotation = "Bought From In Game Store",
			ItemId = itemID,
			Quantity = 1
		};

		List<ItemPurchaseRequest> reqList = new List<ItemPurchaseRequest>
		{
			req
		};

		// The one-shot sound plays only for money packs, before the server answers.
		if (itemID.Contains("MC_PACK"))
		{
			RuntimeManager.PlayOneShot("{d3a24043-ede2-4f3a-9184-5520dc2d05ce}");
		}

		lastTriedBuying = Time.realtimeSinceStartup;

		CurrentlyTryingToBuy.Add(itemID);

		PlayFabClientAPI.StartPurchase(new StartPurchaseRequest
		{
			Items = reqList,
			CatalogVersion = PlayfabKeys.LANDFALL_CATALOG_KEY
		}, OnPurchaseItem, OnPurchaseItemError);
	}

	public static void TryBuyBattlePass(Action<bool, string> callback = null)
	{
		PurchaseItem(PlayfabKeys.TMP_BATTLE_PASS_NAME, callback);
	}

	private static void OnPurchaseItemError(PlayFabError obj)
	{
		CurrentlyTryingToBuy.Clear();
		LandLog.LogError("Error while purchasing item: " + obj.ErrorMessage);
	}

	private static void OnPurchaseItem(StartPurchaseResult obj)
	{
		LandLog.Log("Started purchasing item: " + obj.Contents[0].DisplayName + " " +
		"Order ID: " + obj.OrderId);

		PaymentOption chosenPaymentOption = null;
		// A provider matching the custom name wins and ends the loop; a Steam option is kept only
		// until a custom one appears, and if several Steam options exist the last one is used.
		for (int i = 0; i < obj.PaymentOptions.Count; i++)
		{
			LandLog.Log("Payment options: " + obj.PaymentOptions[i].ProviderName);
			if (obj.PaymentOptions[i].ProviderName == "Title796748") //custom playfab payment
			{
				chosenPaymentOption = obj.PaymentOptions[i];
				break;
			}
			else if (obj.PaymentOptions[i].ProviderName == "Steam")
			{
				chosenPaymentOption = obj.PaymentOptions[i];
			}
		}

		// Stored even when no payment option is found, so a later Steam response would confirm
		// this order id.
		m_OrderID = obj.OrderId;

		if (chosenPaymentOption == null)
		{
			LandLog.LogError("No viable payment option found for: " + obj.Contents[0].DisplayName);
			return;
		}

		// Pays with the chosen provider and the currency it offers.
		PlayFabClientAPI.PayForPurchase(new PayForPurchaseRequest
		{
			OrderId = m_OrderID,
			ProviderName = chosenPaymentOption.ProviderName,
			Currency = chosenPaymentOption.Currency
		}, OnPayForPurchase, OnPayForPurchaseError);
	}

	private static void OnPayForPurchaseError(PlayFabError obj)
	{
		CurrentlyTryingToBuy.Clear();
		m_cachedPurchageCallback?.Invoke(false, "failed to purchase " + obj.ErrorMessage);
		LandLog.LogError("Error while paying for item: " + obj.ErrorMessage);
	}

	/// <summary>
	/// this gets called after a player has CHOSEN a payment option. next we need to do ConfirmPurchase to confirm the purchase with playfab
	/// </summary>
	/// <param name="obj"></param>
	private static void OnPayForPurchase(PayForPurchaseResult obj)
	{
		// For the real money currency the flow pauses here: confirmation comes later from
		// OnSteamMicroTransactionResponse.
		if (obj.PurchaseCurrency == PlayfabKeys.REAL_MONEY_KEY)
		{
			LandLog.Log("Steam Overlay should be here now? : " + obj.PurchaseConfirmationPageURL);
			return;
		}

		LandLog.Log("OnPayForPurchase: " + obj.OrderId + " : " + obj.Status.ToString());
		// Other currencies need no outside approval, so the order is confirmed right away.
		PlayFabClientAPI.ConfirmPurchase(new ConfirmPurchaseRequest()
		{
			OrderId = obj.OrderId,
		}, OnConfirmPurchase, OnConfirmPurchaseError);
	}
	#endregion

	#endregion

	#region PlayerData

	#region SET-GET PlayerData
	public static int GetCurrentColour()
	{
		var colour = GetPlayerTitleData(PlayfabKeys.COLOUR_KEY);
		if (string.IsNullOrEmpty(colour))
		{
			colour = "0";
		}
		// A missing or empty value gives colour 0; a stored value that is not an integer makes
		// int.Parse throw.
		return int.Parse(colour);
	}

	public static void SetLocalPlayerTitleData(string key, string value)
	{
		Dictionary<string, string> updateData = new Dictionary<string, string>();
		updateData.Add(key, value);
		SetLocalPlayerTitleData(updateData);
	}
	public static void SetLocalPlayerTitleData(Dictionary<string, string> data)
	{
		foreach (var item in data)
		{
			// Inserts or overwrites, so the cache always holds the latest local value; nothing is
			// uploaded here.
			if (!m_CurrentPlayerTitleData.ContainsKey(item.Key))
			{
				m_CurrentPlayerTitleData.Add(item.Key, item.Value);
			}
			else
			{
				m_CurrentPlayerTitleData[item.Key] = item.Value;
			}

			LandLog.Log("Attempting player title data " + item.Key + " : " + item.Value);
		}
	}

	public static void SetPlayerTitleData(string key, string value)
	{
		Dictionary<string, string> updateData = new Dictionary<string, string>();
		updateData.Add(key, value);
		SetPlayerTitleData(updateData);
	}

	public static void SetPlayerTitleData(Dictionary<string, string> data)
	{
		// The cache is updated before the upload, so reads see the new value even if the request
		// fails.
		SetLocalPlayerTitleData(data);

		PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
		{
			Data = data,
			Permission = UserDataPermission.Public
		}, (result) =>
		{
			LandLog.Log("Updated PlayerData! " + result.ToJson());
		}, (error) =>
		{
			LandLog.Log("There was an error updating PlayerData! " + error.ErrorMessage);
		});
	}

	private static void GetPlayerTitleData()
	{
		var request = new GetUserDataRequest
		{
			Keys = new List<string>
				{
					PlayfabKeys.GEAR_KEY,
					PlayfabKeys.COLOUR_KEY,
					PlayfabKeys.OWNED_STOCK_KEY,
					PlayfabKeys.EQUIPED_PARROT_KEY,
					PlayfabKeys.EQUIPED_DRIP_KEY,
					PlayfabKeys.EQUIPED_CATCHPHRASE_KEY,
					PlayfabKeys.EQUIPED_MUSIC_KEY
				}
		};

		// Shares OnPlayerTitleData with the read-only request below; for the keys both ask for,
		// whichever response lands later wins in the cache.
		PlayFabClientAPI.GetUserData(request, OnPlayerTitleData, OnPlayerTitleDataError);
	}

	private static void GetPlayerTitleReadOnlyData()
	{
		var request = new GetUserDataRequest
		{
			Keys = new List<string>
				{
					PlayfabKeys.GEAR_KEY,
					PlayfabKeys.COLOUR_KEY,
					PlayfabKeys.OWNED_STOCK_KEY,
					PlayfabKeys.PLAYER_TYPE_KEY
				}

		};

		// Only this request asks for the player type key, so SetPlayerTypeStuff runs only from
		// this response.
		PlayFabClientAPI.GetUserReadOnlyData(request, OnPlayerTitleData, OnPlayerTitleDataError);
	}

	private static void OnPlayerTitleDataError(PlayFabError error)
	{
		LandLog.Log("There was an error loading player title data");
	}

	private static void OnPlayerTitleData(GetUserDataResult obj)
	{
		LandLog.Log("Loaded player Title data");
		Dictionary<string, UserDataRecord> titleData = obj.Data;

		bool AttemptToAddTitleData(string key)
		{
			// Stores the value, logs it and fires its listeners; the returned bool says whether
			// this response held the key.
			if (titleData.ContainsKey(key))
			{
				if (m_CurrentPlayerTitleData.ContainsKey(key))
				{
					m_CurrentPlayerTitleData[key] = titleData[key].Value;
				}
				else
				{
					m_CurrentPlayerTitleData.Add(key, titleData[key].Value);
				}
				LandLog.Log("Downloaded player title data: " + key + " - " + m_CurrentPlayerTitleData[key]);

				if (m_OnKeyUpdatedAction.ContainsKey(key))
				{
					m_OnKeyUpdatedAction[key]?.Invoke();
				}
				return true;
			}

			return false;
		}

		AttemptToAddTitleData(PlayfabKeys.COLOUR_KEY);
		AttemptToAddTitleData(PlayfabKeys.GEAR_KEY);
		AttemptToAddTitleData(PlayfabKeys.OWNED_STOCK_KEY);
		if (AttemptToAddTitleData(PlayfabKeys.PLAYER_TYPE_KEY))
		{
			// The stored value is parsed as a byte and cast to PlayerType, so it must be a number
			// from 0 to 255.
			SetPlayerTypeStuff((PlayerType)byte.Parse(m_CurrentPlayerTitleData[PlayfabKeys.PLAYER_TYPE_KEY]));
		}
		// The result of each check is kept to decide below whether a default must be written.
		var parrotGot = AttemptToAddTitleData(PlayfabKeys.EQUIPED_PARROT_KEY);
		var dripGot = AttemptToAddTitleData(PlayfabKeys.EQUIPED_DRIP_KEY);
		var catchphraseGot = AttemptToAddTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
		var musicGot = AttemptToAddTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY);

		//in case of failur set default
		if (!parrotGot && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_PARROT_KEY))
		{
			// A default is sent only when this response lacks the key and nothing is cached;
			// SendTitleData also caches the default, so a later response skips this branch.
			LandLog.Log("Failed to get parrot data");
			LandLog.Log("Setting default parrot value because no parrot data got");
			SendTitleData(PlayfabKeys.EQUIPED_PARROT_KEY, PlayfabKeys.STANDARD_PARROT);
			InvokeKeyAction(PlayfabKeys.EQUIPED_PARROT_KEY);
		}
		if (!dripGot && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_DRIP_KEY))
		{
			LandLog.Log("Failed to get drip data");
			SendTitleData(PlayfabKeys.EQUIPED_DRIP_KEY, PlayfabKeys.STANDARD_DRIP);
			InvokeKeyAction(PlayfabKeys.EQUIPED_DRIP_KEY);
		}

		if (!catchphraseGot && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY))
		{
			LandLog.Log("Failed to get catchphrase data");
			SendTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, PlayfabKeys.STANDARD_CATCHPHRASE);
			InvokeKeyAction(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
		}

		if (!musicGot && !m_CurrentPlayerTitleData.ContainsKey(PlayfabKeys.EQUIPED_MUSIC_KEY))
		{
			LandLog.Log("Failed to get music data");
			SendTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY, PlayfabKeys.STANDARD_MUSIC);
			InvokeKeyAction(PlayfabKeys.EQUIPED_MUSIC_KEY);
		}
	}

	/// <summary>
	/// returning value may be null
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public static string GetPlayerTitleData(string key)
	{
		// Returns null, not an empty string, for unknown keys.
		if (!m_CurrentPlayerTitleData.ContainsKey(key))
		{
			return null;
		}

		return m_CurrentPlayerTitleData[key];
	}


	public static string GetTitleDataKey(string key)
	{
		if (!m_CurrentTitleData.ContainsKey(key))
		{
			return null;
		}

		return m_CurrentTitleData[key];
	}
	#endregion

	#region IP refresh

	public static void GetIpData()
	{
		var request = new GetTitleDataRequest
		{
			Keys = new List<string>
			{
				PlayfabKeys.IP_REFRESH
			}
		};

		PlayFabClientAPI.GetTitleData(request, (result) =>
		{
			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.IP_REFRESH))
			{
				LandLog.Log("No IP_REFRESH");
				return;
			}

			string ip = result.Data[PlayfabKeys.IP_REFRESH];
			LandLog.Log($"IP_REFRESH: {ip}");
			// Written straight to the cache without AddTitleData, so the listener fires even when
			// the address is unchanged.
			if (m_CurrentTitleData.ContainsKey(PlayfabKeys.IP_REFRESH))
			{
				m_CurrentTitleData[PlayfabKeys.IP_REFRESH] = ip;
			}
			else
			{
				m_CurrentTitleData.Add(PlayfabKeys.IP_REFRESH, ip);
			}

			if (m_OnKeyUpdatedAction.ContainsKey(PlayfabKeys.IP_REFRESH))
			{
				m_OnKeyUpdatedAction[PlayfabKeys.IP_REFRESH]?.Invoke();
			}

		}, (error) =>
		{
			LandLog.Log("Got error getting titleData:");
			LandLog.Log(error.GenerateErrorReport());
		});
	}
	#endregion

	#region Get Time Stamps for shops
	public static void GetThriftShopTimeStampTitleData(System.Action OnNoTimeStamp = null)
	{
		var request = new GetTitleDataRequest
		{
			Keys = new List<string>
			{
				PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY
			}
		};

		PlayFabClientAPI.GetTitleData(request, (result) =>
		{

			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY))
			{
				LandLog.LogError("No TIMESTAMP ON PLAYFAB!!");
				return;
			}

			string stamp = result.Data[PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY];

			LandLog.LogError("TIMESTAMP RECIEVED: " + stamp);

			// Listeners fire only on a new or changed stamp; an unchanged stamp calls
			// OnNoTimeStamp instead.
			if (AddTitleData(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY, stamp))
			{
				InvokeKeyAction(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY);
			}
			else
			{
				LandLog.LogError("No timestamp updated");
				OnNoTimeStamp?.Invoke();
			}
		}, (error) =>
		{
			LandLog.LogError("Got error getting titleData:");
			LandLog.LogError(error.GenerateErrorReport());
		});
	}

	public static void GetWeeklyTimeStampTitleData(System.Action OnNoTimeStamp = null)
	{
		LandLog.LogError("Trying to get timestamp for store update!");

		var request = new GetTitleDataRequest
		{
			Keys = new List<string>
			{
				PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY
			}
		};

		PlayFabClientAPI.GetTitleData(request, (result) =>
		{

			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY))
			{
				LandLog.LogError("No TIMESTAMP ON PLAYFAB!!");
				return;
			}

			string stamp = result.Data[PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY];

			LandLog.LogError("TIMESTAMP RECIEVED: " + stamp);

			// Same flow as the thrift shop stamp, but for the weekly shop key.
			if (AddTitleData(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY, stamp))
			{
				InvokeKeyAction(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY);
			}
			else
			{
				LandLog.LogError("No timestamp updated");
				OnNoTimeStamp?.Invoke();
			}
		}, (error) =>
		{
			LandLog.LogError("Got error getting titleData:");
			LandLog.LogError(error.GenerateErrorReport());
		});
	}
	#endregion

	public static void GetTitleData()
	{
		// A request without keys returns all title data, which is then checked key by key.
		var request = new GetTitleDataRequest();

		PlayFabClientAPI.GetTitleData(request, (result) =>
		{
			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY))
			{
				LandLog.Log("No MESSAGE_OF_THE_DAY_KEY");
			}
			else
			{
				var motd = result.Data[PlayfabKeys.MESSAGE_OF_THE_DAY_KEY];
				if (motd != null)
				{
					// The message and its listeners are updated only when the value is new or
					// changed.
					if (AddTitleData(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY, motd))
					{
						MessageOfTheDayHandler.Instance.SetMessageOfTheDay(motd);
						InvokeKeyAction(PlayfabKeys.MESSAGE_OF_THE_DAY_KEY);
					}
				}
			}

			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY))
			{
				LandLog.Log("No NOTIFICATION_OF_THE_DAY_KEY");
			}
			else
			{
				var motd = result.Data[PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY];
				if (motd != null)
				{
					if (AddTitleData(PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY, motd))
					{
						InvokeKeyAction(PlayfabKeys.NOTIFICATION_OF_THE_DAY_KEY);
					}
				}
			}

			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.IP_REFRESH))
			{
				LandLog.Log("No SERVER IP");
			}
			else
			{
				var ip = result.Data[PlayfabKeys.IP_REFRESH];

				// Through AddTitleData, unlike GetIpData, so an unchanged address fires no
				// listener here.
				if (AddTitleData(PlayfabKeys.IP_REFRESH, ip))
				{
					InvokeKeyAction(PlayfabKeys.IP_REFRESH);
				}
			}

			//NEW STORE States

			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY))
			{
				LandLog.Log("No TIMESTAMP ON PLAYFAB!!");
			}
			else
			{
				var stamp = result.Data[PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY];
				if (AddTitleData(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY, stamp))
				{
					InvokeKeyAction(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY);
				}
			}

			if (result.Data == null || !result.Data.ContainsKey(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY))
			{
				LandLog.Log("No TIMESTAMP ON PLAYFAB!!");
			}
			else
			{
				var stamp = result.Data[PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY];
				if (AddTitleData(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY, stamp))
				{
					InvokeKeyAction(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY);
				}
			}



		}, (error) =>
		{
			LandLog.Log("Got error getting titleData:");
			LandLog.Log(error.GenerateErrorReport());
		});
	}

	public static void InvokeKeyAction(string key)
	{
		// A key with no listener is logged along with every registered key, to help spot a missed
		// subscription.
		if (m_OnKeyUpdatedAction.ContainsKey(key))
		{
			LandLog.LogError("TRYING TO INVOKE ACTION FOR " + key);
			m_OnKeyUpdatedAction[key]?.Invoke();
			LandLog.LogError("WOO WE INVOKE PAARTY ACTION FOR " + key);
		}
		else
		{
			string dbg = "";
			foreach (var item in m_OnKeyUpdatedAction)
			{
				dbg += item.Key + Environment.NewLine;
			}
			LandLog.LogError("KEY ACTION NOT FOUND FOR KEY: " + key + Environment.NewLine + dbg);
		}
	}

	/// <summary>
	///  Will return true if the value was newly added or differs from the stored one
	/// </summary>
	/// <param name="key"></param>
	/// <param name="value"></param>
	/// <returns></returns>
	private static bool AddTitleData(string key, string value)
	{
		LandLog.Log("Title data got; " + key + " : " + value);
		bool updated = false;
		if (m_CurrentTitleData.ContainsKey(key))
		{
			// Changed means not equal to the stored string; a first value for a key always counts
			// as changed.
			updated = !m_CurrentTitleData[key].Equals(value);
			m_CurrentTitleData[key] = value;
		}
		else
		{
			m_CurrentTitleData.Add(key, value);
			LandLog.Log("Adding Title Data: " + key + " : " + value);
			updated = true;
		}

		return updated;
	}
	#endregion

	#region STATS

	//Combined with Account deatils (contained in it) and this, every public data of user can be retrieved
	public static void GetStats()
	{
		LandLog.Log("Rtetrieving Stats!");
		PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), OnGetStats, OnGetStatsError);
	}

	private static void OnGetStatsError(PlayFabError error)
	{
		LandLog.Log("Therte was a problem recieving Playfab Stats!");
	}

	private static void OnGetStats(GetPlayerStatisticsResult result)
	{
		LandLog.Log("Sucessfully recieved Playfab Stats!");
		m_CurrentStats = new Dictionary<PlayFabStats, int>();
		foreach (var item in result.Statistics)
		{
			// Statistic names are matched to PlayFabStats members; names without a matching member
			// are skipped.
			if (Enum.TryParse(item.StatisticName, out PlayFabStats stat))
			{
				m_CurrentStats.Add(stat, item.Value);
				// Listeners are keyed by the enum member's name, so subscribers use the same text
				// as the statistic.
				if (m_OnKeyUpdatedAction.ContainsKey(stat.ToString()))
				{
					m_OnKeyUpdatedAction[stat.ToString()]?.Invoke();
				}

				switch (stat)
				{
					case PlayFabStats.PlayerXP:
						LevelProgressionUI.SetPlayerXP(item.Value);
						break;
					case PlayFabStats.PlayerLevel:
						LevelProgressionUI.SetPlayerLevel(item.Value);
						break;
					default:
						break;
				}
			}
		}

		// Called after the loop even when no XP or level statistic came back.
		LevelProgressionUI.ReadStatsDone();
	}

	public static int GetCurrentStat(PlayFabStats stat)
	{
		// An unloaded or unknown stat is logged and read as 0.
		if (!m_CurrentStats.ContainsKey(stat))
		{
			LandLog.LogError("Current stats does not include: " + stat.ToString());
			return 0;
		}

		return m_CurrentStats[stat];
	}
	#endregion

	public static void SetPlayerTypeStuff(PlayerType type)
	{
		// Applies the player type to the gear database and the popup handler.
		GearDatabase.Instance.InsertLegalItems(type);
		F2P_PopUpHandler.instance.SetFounderType(type);
	}

	internal static bool CanAfford(string itemID)
	{
		var mc = GetPlayerMoneyCoins();
		// Looks up the catalog item for both checks; an item without a money coin price can never
		// be afforded.
		if (GetCatalogItemFromStoreID(itemID).VirtualCurrencyPrices.ContainsKey(PlayfabKeys.MONEYCOINS_CURRENCY_KEY))
		{
			var mcCost = GetCatalogItemFromStoreID(itemID).VirtualCurrencyPrices[PlayfabKeys.MONEYCOINS_CURRENCY_KEY];
			// The price is cast to long, and equal to the balance counts as affordable; a price of
			// 500 with 500 coins passes.
			if ((long)mcCost <= mc)
			{
				//SUCESS
				return true;
			}
		}
		else
		{
			LandLog.LogError("Does not have a money coin cost! " + itemID);
		}

		return false;
	}

	#region EQUIPMENT
	public static DatabaseEntry[] GetPlayerOwnedEquipables(EquipableType equipableType)
	{
		if (m_TABGStoreWrapper.OwnedEquipableItems.ContainsKey(equipableType))
		{
			// Returns a fresh array of the owned entries for that type.
			return m_TABGStoreWrapper.OwnedEquipableItems[equipableType].Values.ToArray();
		}

		return new DatabaseEntry[0];
	}

	public static void SendDrip()
	{
		// Uploads the locally cached drip, or the standard drip when none is cached.
		SendTitleData(PlayfabKeys.EQUIPED_DRIP_KEY, PlayfabKeys.STANDARD_DRIP);
	}

	public static void SendEquipables()
	{
		// Uploads only parrot and music; the catchphrase is uploaded by SaveCatchphrase.
		SendTitleData(PlayfabKeys.EQUIPED_PARROT_KEY, PlayfabKeys.STANDARD_PARROT);
		SendTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY, PlayfabKeys.STANDARD_MUSIC);
	}

	static void SendTitleData(string key, string defaultValue)
	{
		// The value comes from the local cache, so local setters must run first; a missing or
		// empty value is replaced by defaultValue, which is then cached and uploaded.
		var titleData = GetPlayerTitleData(key);
		if (string.IsNullOrEmpty(titleData))
		{
			LandLog.Log("Value " + titleData + " was invalid. Replacing with default value: " + defaultValue);
			titleData = defaultValue;
		}

		SetPlayerTitleData(key, titleData);
	}

	public static void SetEquipped(EquipableType type, string itemID)
	{
		var key = "";
		switch (type)
		{
			case EquipableType.Parrot:
				key = PlayfabKeys.EQUIPED_PARROT_KEY;
				break;
			case EquipableType.Music:
				key = PlayfabKeys.EQUIPED_MUSIC_KEY;
				break;
			default:
				break;
		}

		// Only the local cache changes; SendEquipables uploads it.
		SetLocalPlayerTitleData(key, itemID);
	}

	public static void SetDrip(int[] gearData)
	{
		var dripString = ConvertToDripString(gearData);
		// Cached locally only; SendDrip uploads it.
		SetLocalPlayerTitleData(PlayfabKeys.EQUIPED_DRIP_KEY, dripString);
	}

	public static string ConvertToDripString(int[] dripData)
	{
		string result = "";

		// The array holds index and colour pairs: [3, 2, -1, 0] becomes "<id of item 3>&2|NULL&0",
		// with '|' placed only before pairs after the first.
		for (int i = 0; i < dripData.Length; i += 2)
		{

			var itemIndex = dripData[i];
			var itemColour = dripData[i + 1];

			var itemID = "NULL";

			// A negative index means an empty slot and is written as "NULL".
			if (itemIndex >= 0)
			{
				itemID = GearDatabase.Instance.GetDataEntry(itemIndex).itemID;
			}

			result += string.Format("{0}{1}&{2}", i == 0 ? "" : "|", itemID, itemColour);
		}

		return result;
	}

	public static (string itemID, int colourIndex)[] ConvertToItemIDFromDripString(string dripString)
	{
		List<(string itemID, int colourIndex)> result = new List<(string itemID, int colourIndex)>();

		string[] items = dripString.Split(new char[] { '|' });

		foreach (var item in items)
		{
			var split = item.Split(new char[] { '&' });

			var itemID = split[0];
			// The second part of each "id&colour" entry must be an integer or int.Parse throws.
			var itemColourIndex = int.Parse(split[1]);

			result.Add((itemID, itemColourIndex));
		}

		return result.ToArray();
	}

	public static int[] ConvertFromDripString(string dripString)
	{
		if (string.IsNullOrEmpty(dripString))
		{
			LandLog.Log("Drip String null, retuning default drip");
			// An empty string is replaced by the standard drip and parsed again.
			return ConvertFromDripString(PlayfabKeys.STANDARD_DRIP);
		}

		List<int> result = new List<int>();

		string[] items = dripString.Split(new char[] { '|' });
		foreach (var item in items)
		{
			var split = item.Split(new char[] { '&' });

			var itemID = split[0];
			var itemColourIndex = int.Parse(split[1]);

			// Reverses ConvertToDripString: "NULL&0" gives -1, -1, so the colour of an empty slot
			// is not kept.
			if (itemID != "NULL")
			{
				GearDatabase.Instance.TryGetGearItemFromItemID(itemID, out GearDataEntry gearItem);

				var itemIndex = gearItem.m_index;

				result.Add(itemIndex);
				result.Add(itemColourIndex);
			}
			else
			{
				result.Add(-1);
				result.Add(-1);
			}
		}

		return result.ToArray();
	}

	public static void GetEquipablesForPlayer(TABGPlayerClient client, System.Action onComplete)
	{
		// Reads another player's public data by their PlayFab id.
		var request = new GetUserDataRequest
		{
			PlayFabId = client.PlayFabID,
			Keys = new List<string>
			{
				PlayfabKeys.EQUIPED_PARROT_KEY,
				PlayfabKeys.EQUIPED_MUSIC_KEY
			}
		};

		PlayFabClientAPI.GetUserData(request, (result)
		=>
		{
			//get the items and insert them into the client
			void TryAssign(EquipableType equipableType, string standardItem, string key)
			{
				// A key the player never saved falls back to the standard item.
				var itemID = standardItem;
				if (result.Data.ContainsKey(key))
				{
					itemID = result.Data[key].Value;
				}

				client.AssignEquipable(equipableType, itemID);
			}

			TryAssign(EquipableType.Parrot, PlayfabKeys.STANDARD_PARROT, PlayfabKeys.EQUIPED_PARROT_KEY);
			TryAssign(EquipableType.Music, PlayfabKeys.STANDARD_MUSIC, PlayfabKeys.EQUIPED_MUSIC_KEY);

			// onComplete runs only on success; on error it is never called.
			onComplete?.Invoke();
		}, (error)
		=>
		{
			LandLog.LogError("Failed to get equipables for player: " + error.ErrorMessage);
		});
	}

	#endregion

	#region catchphrase
	public static void GetCatchphraseForPlayer(TABGPlayerClient client)
	{
		var request = new GetUserDataRequest
		{
			PlayFabId = client.PlayFabID,
			Keys = new List<string>
			{
				PlayfabKeys.EQUIPED_CATCHPHRASE_KEY
			}
		};

		PlayFabClientAPI.GetUserData(request, (result)
		=>
		{
			//get the items and insert them into the client
			void TryAssign(string key)
			{
				// A player with no saved catchphrase gets the standard one.
				var itemID = PlayfabKeys.STANDARD_CATCHPHRASE;
				if (result.Data.ContainsKey(key))
				{
					itemID = result.Data[key].Value;
				}

				client.AssignCatchphrase(itemID);
			}

			TryAssign(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY);
		}, (error)
		=>
		{
			LandLog.LogError("Failed to get catchphrase for player: " + error.ErrorMessage);
		});
	}


	public static void SaveCatchphrase(string[] currentPhrases, string currentVoiceID, float currentPitch)
	{
		// Stored as "phrase0|phrase1|phrase2|voice|pitch"; the array must hold at least three
		// phrases.
		var phraseString = $"{currentPhrases[0]}|{currentPhrases[1]}|{currentPhrases[2]}|{currentVoiceID}|{currentPitch}";
		SetLocalPlayerTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, phraseString);
		// The value is cached first so SendTitleData uploads it rather than the default.
		SendTitleData(PlayfabKeys.EQUIPED_CATCHPHRASE_KEY, PlayfabKeys.STANDARD_CATCHPHRASE);
	}
	#endregion

	#region Playstream
	public static void SendMatchmakingErrorEvent(string msg, string lastMatch, string unityID, string playerName)
	{
		// Writes a PlayStream event whose body carries the message, the last match, the unity id
		// and the player name.
		var request = new WriteClientPlayerEventRequest
		{
			EventName = "Matchmaking_Failed",
			Body = new Dictionary<string, object>()
		};

		request.Body.Add("message", msg);
		request.Body.Add("lastMatch", lastMatch);
		request.Body.Add("unityID", unityID);
		request.Body.Add("playerName", playerName);

		PlayFabClientAPI.WritePlayerEvent(request, (response) =>
		{
			LandLog.Log("Sent Playfab stream matchmaking error event");
		}, (error) =>
		{
			LandLog.LogError("Cant Send PlayStream event");
		});
	}

	/// <summary>
	/// Like SendMatchmakingErrorEvent, but without the last match field and under a separate event
	/// name.
	/// </summary>
	public static void SendMatchmakingInternalErrorEvent(string msg, string unityID, string playerName)
	{
		var request = new WriteClientPlayerEventRequest
		{
			EventName = "Matchmaking_Internal_Failed",
			Body = new Dictionary<string, object>()
		};

		request.Body.Add("message", msg);
		request.Body.Add("unityID", unityID);
		request.Body.Add("playerName", playerName);

		PlayFabClientAPI.WritePlayerEvent(request, (response) =>
		{
			LandLog.Log("Sent Playfab stream matchmaking error event");
		}, (error) =>
		{
			LandLog.LogError("Cant Send PlayStream event");
		});
	}
	#endregion
}
