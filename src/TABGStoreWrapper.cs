using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

/// <summary>
/// What the player owns and what the stores offer, as last read from PlayFab. Owned items are only
/// ever added; each shop list is replaced by the latest fetch of that shop.
/// </summary>
public class TABGStoreWrapper
{
    private readonly Dictionary<string, GearDataEntry> m_OwnedGear = new Dictionary<string, GearDataEntry>();
    private readonly HashSet<string> m_OwnedCatchPhraseVoices = new HashSet<string>();

    public int MoneyCoins { get; private set; }
    public List<CatalogItem> MoneyCoinPacks { get; } = new List<CatalogItem>();
    public List<CatalogItem> ThriftShopItems { get; } = new List<CatalogItem>();
    // The featured shop is the one that rotates weekly.
    public List<CatalogItem> WeeklyShopItems { get; } = new List<CatalogItem>();
    public List<string> OwnedBattlepasses { get; } = new List<string>();
    public IEnumerable<string> OwnedCatchPhraseVoices => m_OwnedCatchPhraseVoices;
    public Dictionary<string, Battlepass> DownloadedBattlepasses { get; } = new Dictionary<string, Battlepass>();

    /// <summary>
    /// Holds a dictionary for every equipable type from the start, so callers can index any type.
    /// </summary>
    public Dictionary<EquipableType, Dictionary<string, DatabaseEntry>> OwnedEquipableItems { get; } =
        Enum.GetValues(typeof(EquipableType)).Cast<EquipableType>().ToDictionary(t => t, t => new Dictionary<string, DatabaseEntry>());

    public TABGStoreWrapper(int moneyCoins)
    {
        MoneyCoins = moneyCoins;
    }

    public void SetMoneyCoins(int moneyCoins)
    {
        MoneyCoins = moneyCoins;
    }

    public void AddMoneyPacks(List<CatalogItem> items)
    {
        Replace(MoneyCoinPacks, items);
    }

    public void AddThriftShopItems(List<CatalogItem> items)
    {
        Replace(ThriftShopItems, items);
    }

    public void AddFeauturedShopItems(List<CatalogItem> items)
    {
        Replace(WeeklyShopItems, items);
    }

    private static void Replace(List<CatalogItem> list, List<CatalogItem> items)
    {
        list.Clear();
        list.AddRange(items);
    }

    public void AddOwnedGearItem(string itemID, GearDataEntry entry)
    {
        m_OwnedGear[itemID] = entry;
    }

    public void AddOwnedEquipable(string itemID, EquipableType type)
    {
        OwnedEquipableItems[type][itemID] = EquipableDatabase.GetItem(itemID, type);
    }

    public void AddOwnedCatchPhraseVoice(string itemID)
    {
        m_OwnedCatchPhraseVoices.Add(itemID);
    }

    public void AddOwnedBattlepass(string itemID)
    {
        if (!OwnedBattlepasses.Contains(itemID))
        {
            OwnedBattlepasses.Add(itemID);
        }
    }

    /// <summary>
    /// True for owned gear and owned equipables.
    /// </summary>
    public bool DoesOwnItem(string itemID)
    {
        return m_OwnedGear.ContainsKey(itemID) || OwnedEquipableItems.Values.Any(owned => owned.ContainsKey(itemID));
    }

    public bool DoesOwnCatchPhraseVoice(string itemID)
    {
        return m_OwnedCatchPhraseVoices.Contains(itemID);
    }

    public bool DoesOwnBattlePass(string itemID)
    {
        return OwnedBattlepasses.Contains(itemID);
    }

    public List<GearDataEntry> GetGearByType(Gear.GearType type)
    {
        return m_OwnedGear.Values.Where(g => g.m_gearType == type).ToList();
    }
}
