using System;
using System.Linq;
using Landfall.TABG.Gear;
using UnityEngine;

/// <summary>
/// A season's battle pass, built from its title data: levels in order, each free or premium, each
/// with the items it rewards.
/// </summary>
public class Battlepass : ScriptableObject
{
    public enum ItemImportance
    {
        Common,
        Rare,
        Epic,
        Legendary
    }

    public string battlepassKey;
    public BattlePassLevel[] Levels;

    /// <summary>
    /// Level 0 is the first entry of the title data. Stats keep levelling past the last entry; such
    /// a level is reached like any other but rewards nothing.
    /// </summary>
    public BattlePassLevel GetLevel(uint level)
    {
        return level < Levels.Length ? Levels[level] : new BattlePassLevel { free = true, Items = new Item[0] };
    }

    /// <summary>
    /// Writes the pass back in its title-data format, e.g. "Fa&b|Pc".
    /// </summary>
    public string GetBattlepassString()
    {
        return string.Join("|", Levels.Select(l => (l.free ? "F" : "P") + string.Join("&", l.Items.Select(i => i.itemID))));
    }

    public static Color GetColor(ItemImportance importance)
    {
        switch (importance)
        {
            case ItemImportance.Rare:
                return new Color(0.2f, 0.5f, 1f, 1f);
            case ItemImportance.Epic:
                return new Color(0.6f, 0.2f, 0.9f, 1f);
            case ItemImportance.Legendary:
                return new Color(1f, 0.6f, 0.1f, 1f);
            default:
                return new Color(1f, 1f, 1f, 1f);
        }
    }

    public class BattlePassLevel
    {
        public bool free;
        public Item[] Items;
    }

    /// <summary>
    /// One reward. The item id decides its kind: a gear item, a voice, an item set, "MC_" followed
    /// by a coin amount, or else an equipable.
    /// </summary>
    public class Item
    {
        public enum ItemType
        {
            ClothingItem,
            Equipable,
            ItemPack,
            MoneyCoins,
            VoicePack
        }

        private const string MONEY_COINS_PREFIX = "MC_";

        public string itemID;
        public ItemType itemType;
        public ItemImportance itemImportance;
        public ClothingItem clothingItem;
        public EquipableDataEntry equipable;
        public ItemSet itemSet;
        public CatchPhraseVoice voice;
        public string moneyCoins;

        public Item(string itemID)
        {
            this.itemID = itemID;
            if (GearDatabase.Instance.TryGetGearItemFromItemID(itemID, out GearDataEntry gear))
            {
                itemType = ItemType.ClothingItem;
                itemImportance = ItemImportance.Rare;
                clothingItem = new ClothingItem(gear);
            }
            else if ((voice = CatchPhraseBank.Instance.GetVoiceFromItemID(itemID)) != null)
            {
                itemType = ItemType.VoicePack;
                itemImportance = ItemImportance.Epic;
            }
            else if ((itemSet = ItemSetDatabase.GetSet(itemID)) != null)
            {
                itemType = ItemType.ItemPack;
                itemImportance = ItemImportance.Legendary;
            }
            else if (itemID.StartsWith(MONEY_COINS_PREFIX))
            {
                itemType = ItemType.MoneyCoins;
                itemImportance = ItemImportance.Common;
                moneyCoins = itemID.Substring(MONEY_COINS_PREFIX.Length);
            }
            else
            {
                itemType = ItemType.Equipable;
                itemImportance = ItemImportance.Epic;
                foreach (EquipableType type in Enum.GetValues(typeof(EquipableType)))
                {
                    equipable ??= EquipableDatabase.GetItem(itemID, type) as EquipableDataEntry;
                }
            }
        }
    }
}
