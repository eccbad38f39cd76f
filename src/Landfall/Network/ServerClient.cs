/*
 * A scene component with inspector references to the ring, the plane, loot presets for blessings
 * and spell drops, and single special pickups. It keeps a join code, a server id and a heartbeat
 * coroutine handle, and exposes the soul and bomb pickup prefabs read-only.
 */
using System;
using ENet;
using Newtonsoft.Json.Linq;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System.Net.Http;
using Unity.Services.Relay;

namespace Landfall.Network
{
    public class ServerClient : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_TheRing;
        [SerializeField]
        private GameObject m_Plane;

        [SerializeField]
        private LootPreset m_BlessingLootPreset;
        [SerializeField]
        private LootPreset m_SpellDropLootPreset;

        private string m_currentJoinCode;

        private string APP_VERSION = "693fa81cb14a5bc46bf18456d161a7c6";

        private string m_ServerID;
        private Coroutine m_heartbeatCoroutine;

        [Header("Special Single Loot Items")]
        [SerializeField]
        private Pickup m_BombPreset;
        [SerializeField]
        private Pickup m_SoulPreset;
        [SerializeField]
        private Pickup m_BlessingPreset;


        /// <summary>
        /// Both return the serialized prefabs, not spawned instances.
        /// </summary>
        public Pickup SoulPickup => m_SoulPreset;
        public Pickup BombPickup => m_BombPreset;

    }
}
