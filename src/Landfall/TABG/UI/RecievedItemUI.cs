/*
 * Shows one received battlepass reward: an icon, a label and a rarity gradient.
 */
using TMPro;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Landfall.TABG.UI {
    public class RecievedItemUI : MonoBehaviour {
        public TextMeshProUGUI itemText;

        public Image MCIcon;
        public Image ItemIcon;

        public Image gradient;

        public void Setup(Battlepass.Item item)
        {
            // The MoneyCoins icon and the item icon are mutually exclusive, so exactly one is
            // visible.
            bool mc = item.itemType == Battlepass.Item.ItemType.MoneyCoins;
            MCIcon.enabled = mc;
            ItemIcon.enabled = !mc;

            switch (item.itemType)
            {
                case Battlepass.Item.ItemType.ClothingItem:
                    ItemIcon.sprite = GearDatabase.Instance.GetDataEntry(item.clothingItem.Index).m_icon;
                    itemText.text = item.clothingItem.DisplayName;
                    break;
                case Battlepass.Item.ItemType.MoneyCoins:
                    itemText.text = string.Format("{0} MC", item.moneyCoins);
                    break;
                case Battlepass.Item.ItemType.ItemPack:
                    ItemIcon.sprite = item.itemSet.icon;
                    itemText.text = item.itemSet.m_displayName;
                    break;
                case Battlepass.Item.ItemType.Equipable:
                    ItemIcon.sprite = item.equipable.icon;
                    itemText.text = item.equipable.displayName;
                    break;
                case Battlepass.Item.ItemType.VoicePack:
                    ItemIcon.sprite = item.voice.Icon;
                    itemText.text = item.voice.DisplayName;
                    break;
                default:
                    // An unknown item type changes neither the label nor the icon sprite, so
                    // whatever the previous Setup set stays.
                    break;
            }

            // Common rewards hide the gradient, but its colour is still set from the importance
            // for every reward.
            gradient.enabled = item.itemImportance != Battlepass.ItemImportance.Common;
            gradient.color = Battlepass.GetColor(item.itemImportance);
        }
    }
}
