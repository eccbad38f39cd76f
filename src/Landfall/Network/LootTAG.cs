/*
 * Holds the loot a world object yields, drawn from its LootPreset. Until a choice is fixed, either
 * by DecideYou or by GiveDecidedLoot with an array from elsewhere, each GetLoot call asks the
 * preset anew. Afterwards GetLoot returns the stored array and never consults the preset again.
 */
using Landfall.Network;
using UnityEngine;
using MeshExtension;

namespace Landfall.Network
{
    [DisallowMultipleComponent]
    public class LootTAG : MonoBehaviour
    {
        public bool DontRemove;

        private global::Loot[] m_DecidedLoot;

        private bool m_HasDecided;

        public LootPreset lootPreset;

        public global::Loot[] GetLoot()
        {
            if (this.m_HasDecided)
            {
                return this.m_DecidedLoot;
            }

            return this.lootPreset.GetWeaponToSpawn();
        }

        public void DecideYou()
        {
            this.Decide();
        }

        public void GiveDecidedLoot(global::Loot[] loot)
        {
            this.m_HasDecided = true;
            this.m_DecidedLoot = loot;
        }

        private void Decide()
        {
            this.m_DecidedLoot = this.lootPreset.GetWeaponToSpawn();
            this.m_HasDecided = true;
        }
    }
}
