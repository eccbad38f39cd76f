/*
 * Shows one weapon attachment slot (muzzle, scope or utility) in the inventory UI. It reads and
 * writes the attachment through the inventory weapon slot behind its linked UI weapon slot.
 * Configure must run first to resolve that inventory slot and update the icons, because
 * GetItemInSlot, Remove and Place all dereference it.
 */
using UnityEngine.UI;
using Landfall.TABG.Inventory;
using UnityEngine;
using System.Collections.Generic;

namespace Landfall.TABG.UI
{
	public class AttatchmentSlot : Slot
	{
		public Image emptyIcon, icon;
		public Slot weaponSlot;
		Inventory.WeaponSlot invWpSlot;

		[SerializeField]
		private GameObject ItemNameTooltip;
		[SerializeField]
		private GameObject ItemIconTooltip;
		

		public string slotName;

		public AttatchmentType attatchmentType;
		public void Configure()
		{
			invWpSlot = null;
			// Only WeaponSlot and OffhandWeaponSlot provide an inventory slot. Any other linked
			// slot leaves invWpSlot null.
			if (weaponSlot is WeaponSlot) invWpSlot = ((WeaponSlot)weaponSlot).inventorySlot;
			else if (weaponSlot is OffhandWeaponSlot) invWpSlot = ((OffhandWeaponSlot)weaponSlot).inventorySlot;

			Pickup p = GetItemInSlot();
			this.isEmpty = p == null;
			this.icon.enabled = !isEmpty;
			this.emptyIcon.enabled = isEmpty;

			// The icon sprite is copied only when an attachment is present. An empty slot shows
			// emptyIcon instead.
			if (!isEmpty) this.icon.sprite = p.icon;
		}

		public override string GetSlotTooltip()
		{
			return slotName;
		}

		public override void OnSelection()
		{
			this.m_selectionImage.enabled = true;
		}

		public override void OnDelection()
		{
			this.m_selectionImage.enabled = false;
		}

		public override Pickup GetItemInSlot()
		{
			switch (attatchmentType)
			{
				case AttatchmentType.Muzzle:
					return invWpSlot.MuzzleAttatchment;
				case AttatchmentType.Scope:
					return invWpSlot.ScopeAttatchment;
				case AttatchmentType.Utlity:
					return invWpSlot.UtlityAttatchment;
			}

			return null;
		}

        public override GameObject[] GetTooltipComponents()
        {
			List<GameObject> gameObjects = new List<GameObject>();
			gameObjects.Add(ItemNameTooltip);
			gameObjects.Add(ItemIconTooltip);
			return gameObjects.ToArray();

		}

        public override bool CanPlace(Pickup p)
		{
			if (p.weaponType == Pickup.WeaponType.WeaponAttatchment)
			{
				WeaponAttatchment wpAtt = p.GetComponent<WeaponAttatchment>();
				if (wpAtt)
				{
					// BarrelAttatchment items fit only the muzzle slot and LaserSight items only
					// the utility slot. Every other attach slot value counts as a scope. Items
					// that are not weapon attachments, or that have no WeaponAttatchment
					// component, are refused.
					switch (wpAtt.m_attatchSlot)
					{
						case TABGWeapon.AttatchSlot.BarrelAttatchment:
							return attatchmentType == AttatchmentType.Muzzle;
						case TABGWeapon.AttatchSlot.LaserSight:
							return attatchmentType == AttatchmentType.Utlity;
						default:
							return attatchmentType == AttatchmentType.Scope;
					}
				}
			}

			return false;
		}

		public override Stack Remove(int quanitity, bool fromSlotLogic = true)
		{
			// The whole attachment is removed whatever quantity is asked for.
			Stack toRemove = invWpSlot.RemoveAttatchment(attatchmentType);
			if(!fromSlotLogic)
				Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;
			return toRemove;
		}

		public override Stack Place(Stack item)
		{
			// The previous attachment is taken out before the new one is added and is returned to
			// the caller, so placing onto a filled slot acts as a swap.
			Stack toRet = invWpSlot.RemoveAttatchment(attatchmentType);
			invWpSlot.AddAttatchment(item, attatchmentType);

			Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;

			return toRet;
		}

		public override void RightClick()
		{
			var remove = Remove(1);
			if (remove.Pickup)
			{
				// If the backpack refuses the removed attachment, it is put back on the weapon so
				// it is not lost.
				if (!Player.localPlayer.m_inventory.PickupToBackpack(remove.Pickup, remove.Quantity))
				{
					Place(remove);
				}
			}

			Player.localPlayer.m_weaponHandler.CurrentWeapon = Player.localPlayer.m_weaponHandler.CurrentWeapon;

			InventoryUI.Redraw();
		}

		public override int GetQuanitityInSlot()
		{
			// An attachment slot always reports a quantity of 1, even when it is empty.
			return 1;
		}
	}
}
