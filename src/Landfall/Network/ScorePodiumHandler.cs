/*
 * Shows end-of-match podiums: Awake takes every child of this transform as a podium and hides it.
 * Populate then fills one podium per player in list order, showing the upper-cased name and
 * spawning a copy of the player there. The list must not hold more players than there are child
 * podiums, or indexing m_Podiums throws.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Landfall.Network
{
    public class ScorePodiumHandler : MonoBehaviour
    {
        private GameObject[] m_Podiums;

        private PhotonServerHandler m_ServerHandler;

        private void Awake()
        {
            m_ServerHandler = FindObjectOfType<PhotonServerHandler>();
            int childCount = transform.childCount;
            m_Podiums = new GameObject[childCount];
            for (int i = 0; i < childCount; i++)
            {
                m_Podiums[i] = transform.GetChild(i).gameObject;
                m_Podiums[i].SetActive(value: false);
            }
        }

        public void Populate(List<TABGPlayerClient> players)
        {
            int count = players.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject go = m_Podiums[i];
                TABGPlayerClient p = players[i];
                go.GetComponentInChildren<TextMeshPro>(true).text = p.PlayerName.ToUpper();
                go.SetActive(true);
                SpawnPodiumPlayer(m_ServerHandler, players[i], go.transform.position, go.transform.rotation);
            }
        }

        /// <summary>
        /// Creates the player prefab with non-local control and gives it an enemy look when its
        /// group differs from the local player's. Its gear is replaced, and a weapon is attached
        /// when WeaponType is not int.MaxValue and exists in the loot database. If there is no gear
        /// handler, the spawned object stays in the scene and null is returned; Populate ignores
        /// the result.
        /// </summary>
        private GameObject SpawnPodiumPlayer(PhotonServerHandler serverHandler, TABGPlayerClient player, Vector3 pos, Quaternion rot)
        {
            GameObject playerObject = Object.Instantiate(serverHandler.PlayerObject, pos, rot);
            playerObject.FetchComponent<NetworkPlayer>().GetControl(serverHandler, isMine: false, player);
            if (player.GroupIndex != serverHandler.LocalPlayer.GroupIndex)
            {
                playerObject.GetComponent<PlayerMaterialSwapper>().SetMaterial(serverHandler.EnemyMaterial);
                playerObject.GetComponent<Player>().isFriendly = false;
            }
            CharacterGearHandler gearHandler = playerObject.GetComponent<CharacterGearHandler>();
            if (gearHandler == null)
            {
                LandLog.LogError("No GearHandler can be found on player: " + player.PlayerName, playerObject);
                return null;
            }
            gearHandler.RemoveAllGear();
            gearHandler.AttachGear(player.GearData);

            if (player.WeaponType != int.MaxValue && LootDatabase.Instance.HasDataEntry(player.WeaponType))
            {
                GameObject gunObject = Object.Instantiate(LootDatabase.Instance.GetDataEntry(player.WeaponType).prefab);
                // The weapon is a fresh instance handed to the pickup call with a delay argument
                // of 2.
                playerObject.GetComponent<InteractionHandler>().NetworkPickUpWIthDelay(2, gunObject.GetComponent<Pickup>());
            }


            return playerObject;
        }
    }
}
