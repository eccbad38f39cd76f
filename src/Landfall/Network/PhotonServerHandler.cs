/*
 * Runs the client side of a networked match. Handle methods decode server packets with
 * BinaryReader and apply them to TABGPlayerClient and TABGCarClient records and to the Unity
 * objects they own. Client and Request methods pack outgoing requests with BinaryWriter and pass
 * them to ServerConnector. The alive and dead player lists, m_Weapons, m_Cars, m_TeamsAlive and
 * the queued loot stubs are the state all handlers share, and UI code listens through the Add…
 * callbacks. Start asks for the world state, and the local player's join reply builds the match
 * and sets m_Inited, which several handlers wait for. Update drains queued player updates and
 * spawns queued loot at one item per frame.
 */
using Epic.OnlineServices;
using FMODUnity;
using JetBrains.Annotations;
using Landfall.TABG.UI;
using Sirenix.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Landfall.Network
{
    public class PhotonServerHandler : MonoBehaviour
    {
        /// <summary>
        /// Static handle that Awake assigns, so it points at the handler that woke most recently.
        /// </summary>
        public static PhotonServerHandler instance;

        [SerializeField]
        private GameObject m_PlayerObject;
        [SerializeField]
        private GameObject m_SpectatorScreen;
        /// <summary>
        /// The one spectator screen instance, if any. EnableSpectatorScreen creates it only while
        /// this is empty, and DisableSpectatorScreen destroys it.
        /// </summary>
        private GameObject m_SpawnedSpectatorScreen;


        /// <summary>
        /// At most one ring is spawned: SpawnRing refuses to make another while this is set. Ring
        /// sync packets in HandleRingUpdate act on this instance.
        /// </summary>
        private TheRing m_SpawnedRing;
        /// <summary>
        /// Set by SpawnPlane when the flying state starts. HandlePlaneUpdate skips progress updates
        /// while it is still null.
        /// </summary>
        private Dropper m_SpawnedPlane;

        [SerializeField] private GameObject m_SpellDrop;

        [SerializeField] private Pickup m_SoulDrop;

        //Bombstuff
        [SerializeField] private Pickup m_BombDrop;
        /// <summary>
        /// Prefab that HandleBombPlanted instantiates. The instance is kept in m_PlantedBomb until
        /// RoundOver destroys it.
        /// </summary>
        [SerializeField] private GameObject m_BombPlantedDrop;

        [SerializeField]
        private GameObject m_TheRing;
        [SerializeField]
        private GameObject m_Plane;

        [SerializeField]
        private Material m_enemyMaterial;

        /// <summary>
        /// Spawned at the planted bomb's position only when RoundOver is given
        /// RoundOverCause.BombExploded.
        /// </summary>
        [SerializeField]
        private GameObject m_BombExplosion;

        /// <summary>
        /// Instantiated by SpawnGraveStone once for each entry of a grave stone packet.
        /// </summary>
        [SerializeField]
        private GameObject m_PlayerGraveStone;
        public Material EnemyMaterial => m_enemyMaterial;

        public GameObject PlayerObject => m_PlayerObject;

        private GameObject m_SpawnedPlayer;

        /// <summary>
        /// Singleton databases cached in Awake. Packets carry plain integers (loot identifiers, car
        /// indices, curse ids) that are resolved into prefabs and data entries through these.
        /// </summary>
        private LootDatabase m_LootDatabase;
        private CarDatabase m_CarDatabase;
        private CurseDatabase m_CurseDatabase;
        private TABGMaterialDatabase m_MaterialDatabase;
        /// <summary>
        /// Found in the scene during Awake. When present, its Go is called near the end of the
        /// local join in HandlePlayerJoin, after players, loot, cars and the ring settings have
        /// been read.
        /// </summary>
        private LoadMainWorldSubScenesAsync m_SubScenesManager;
        private TeamMateNames m_TeammateNames;

        /// <summary>
        /// Loot identifier of the soul pickup, copied from the m_SoulDrop prefab in Awake.
        /// HandleSoulDrop spawns this type, and CheckIfHasSoul removes it from the local inventory
        /// as payment.
        /// </summary>
        public static int SOUL_ITEM_INDEX = 0;
        /// <summary>
        /// Copied from the m_BombDrop prefab in Awake, so the prefab must be assigned before the
        /// component wakes.
        /// </summary>
        public static int BOMB_ITEM_INDEX = 0;
        public static int BOMB_PLANTED_ITEM_INDEX = 0;

        /// <summary>
        /// The player currently being spectated, Null when not spectating
        /// </summary>
        private TABGPlayerClient m_SpectatingPlayer;

        /// <summary>
        /// Team records looked up by group index. AddTeam registers each player's group as it is
        /// added; a team is dropped when its last member leaves or when it is reported dead.
        /// </summary>
        private TeamStandings m_TeamsAlive;

        /// <summary>
        /// Death moves a player record from the alive list to the dead list. A respawn or a server
        /// restart moves it back, and RemovePlayer takes it out of whichever list holds it.
        /// FindAlivePlayer, FindDeadPlayer and FindPlayer search these lists linearly by
        /// PlayerIndex.
        /// </summary>
        private List<TABGPlayerClient> m_AlivePlayers;
        private List<TABGPlayerClient> m_DeadPlayers;

        /// <summary>
        /// Projectile sync watchers keyed by watcher index. A watcher can be registered under one
        /// index and later re-keyed when HandlePlayerFireSyncReturn delivers the server's index for
        /// it.
        /// </summary>
        private Dictionary<int, ProjectileSyncWatcher> m_ProjectileSyncInPlay = new Dictionary<int, ProjectileSyncWatcher>();

        /// <summary>
        /// Dictionary of all spell drops in play.
        /// </summary>
        private Dictionary<int, WorldDrop> m_SpellDropsInPlay = new Dictionary<int, WorldDrop>();

        /// <summary>
        /// Dictionary with unique soul item index, and player index.
        /// </summary>
        private Dictionary<int, byte> m_SoulsInPlay = new Dictionary<int, byte>();

        /// <summary>
        /// List of all dropped loot.
        /// </summary>
        private List<NetworkGun> m_Weapons;

        /// <summary>
        /// Car records are created only from the car list in the local join packet. Their visual
        /// Car objects are spawned and destroyed separately as chunks are entered and left, while
        /// the records stay.
        /// </summary>
        private List<TABGCarClient> m_Cars;

        /// <summary>
        /// Loot waiting to be instantiated, keyed by network index so the same item queued twice is
        /// held once. Update spawns one entry per frame, and the pickup and chunk-exit handlers
        /// cancel entries that no longer need to appear.
        /// </summary>
        private Dictionary<int, WeaponStub> m_weaponsToSpawn = new Dictionary<int, WeaponStub>();

        /// <summary>
        /// Stubs that Update spawned this frame. They are taken out of m_weaponsToSpawn after the
        /// enumeration loop, because a Dictionary cannot be changed while a foreach is walking it.
        /// </summary>
        private List<WeaponStub> m_weaponsSpawnedThisFrame = new List<WeaponStub>();

        /// <summary>
        /// Local bool telling if we have launched and sent off first battle royale start sequence already.
        /// </summary>
        private bool m_Inited = false;

        private bool m_HasJumped;

        /// <summary>
        /// The local player, this is not the same as "Player" as in "Player.localPlayer"
        /// </summary>
        public TABGPlayerClient LocalPlayer { get; private set; }

        /// <summary>
        /// Is the player spectating another teammate.
        /// </summary>
        public bool IsSpectating => m_SpectatingPlayer != null;

        /// <summary>
        /// Null while not spectating; IsSpectating is derived from it.
        /// </summary>
        public TABGPlayerClient SpectatingPlayer => m_SpectatingPlayer;

        /// <summary>
        /// List of all living players.
        /// </summary>
        public TABGPlayerClient[] Players => m_AlivePlayers.ToArray();

        /// <summary>
        /// List of all players, living and dead.
        /// </summary>
        public TABGPlayerClient[] AllPlayers
        {
            get
            {
                // Builds a new array on each call, alive players first and dead after. Changing
                // the result does not touch the internal lists.
                List<TABGPlayerClient> all = new List<TABGPlayerClient>(this.m_AlivePlayers);
                all.AddRange(this.m_DeadPlayers);

                return all.ToArray();
            }
        }

        /// <summary>
        /// Created in Awake with this handler. Update runs it every frame, and it receives game
        /// state changes, ring settings, markers and connection problems from the handlers below.
        /// </summary>
        private ClientGameHandler m_GameHandler;

        /*  UI Elements    */
        private System.Action<TABGPlayerClient> m_OnPlayerSpawnedAction;
        /// <summary>
        /// Raised when the alive or dead lists change: on join, leave, death and respawn.
        /// </summary>
        private System.Action m_OnPlayersUpdatedAction;
        /// <summary>
        /// Raised when a team is added to m_TeamsAlive or removed from it.
        /// </summary>
        private System.Action m_OnTeamsUpdatedAction;
        /// <summary>
        /// Raised when a remote player of the local group joins or respawns.
        /// </summary>
        private System.Action m_OnTeamMatesUpdatedAction;
        /// <summary>
        /// Raised at the end of every HandlePlayerDead, after Brawl team kills and deaths have been
        /// counted.
        /// </summary>
        private System.Action m_OnTeamScoresChangedAction;
        /// <summary>
        /// Raised after any team membership change. It holds a single handler, because
        /// AddOnScoresChangedAction assigns instead of combining.
        /// </summary>
        private System.Action m_OnTeamBoardChangedAction;

        /// <summary>
        /// Given the number of seconds the brawl scoreboard stays on screen.
        /// </summary>
        private System.Action<float> m_ShowScoreBoardForSecondsAction;

        /// <summary>
        /// Given the placement and the winning group index, or byte.MaxValue when no winner is
        /// passed.
        /// </summary>
        private System.Action<byte, byte> m_OnShowPlacementAction;
        private System.Action<string> m_OnGameEndAction;
        /// <summary>
        /// Given a feed line and a kill count. The count is -1 where none applies, such as death
        /// and downed messages.
        /// </summary>
        private System.Action<string, int> m_OnKillAction;
        private System.Action<string> m_OnGlobalFeedAction;
        /// <summary>
        /// Given the killer and the victim, either of which may be null, and the weapon type from
        /// the death packet.
        /// </summary>
        private System.Action<TABGPlayerClient, TABGPlayerClient, int> m_OnKillFeedAction;

        private System.Action m_OnSpectatorChangedAction;
        /// <summary>
        /// Given each ping result that is above zero.
        /// </summary>
        private System.Action<int> m_OnPingChangedAction;

        /// <summary>
        /// Given the speaking player and the decoded text of each chat message received from a
        /// player that is alive and has a network handler.
        /// </summary>
        private System.Action<TABGPlayerClient, string> m_OnChatMessageRecieved;
        /*  UI Elements End  */

        private ClientUpdateQueueHandler m_UpdateHandlerQueue;

        /// <summary>
        /// Set when the local team is reported dead or when EndGame runs. Once true,
        /// RemovePlayerFromTeam stops editing team records.
        /// </summary>
        public bool GameEnded
        {
            get;
            private set;
        }

        private bool m_ShowDebug = false;

        private int framesToLog;
        /// <summary>
        /// Seconds of unscaled time between the pings that CheckForPing sends.
        /// </summary>
        private const int PING_INTERVAL = 2;
        /// <summary>
        /// Unscaled time of the last ping. It starts at 0, so the first ping goes out once unscaled
        /// time passes 2 seconds.
        /// </summary>
        private float m_LastPingTime;
        private bool m_wasKicked;
        /// <summary>
        /// Timestamp of the last player update that was read in full. HandlePlayerUpdate drops
        /// packets stamped earlier than this.
        /// </summary>
        private float m_LastTimeStamp;
        /// <summary>
        /// The planted bomb instance. HandleBombStartDefuse uses its transform as the defuse
        /// target, and RoundOver destroys it.
        /// </summary>
        private GameObject m_PlantedBomb;

        public bool IsShowingDebug => m_ShowDebug;
        /// <summary>
        /// Set from Disconnect's argument, and set true by ShowPlacement once a placement is shown.
        /// </summary>
        public bool DidSelfLeave { get; private set; }

        /// <summary>
        /// Copied from ServerConnector.CURRENT_GAMEMODE in Awake and not changed afterwards.
        /// Deception, Brawl and Test switch branches in spawning, spectating, scoring and join
        /// handling.
        /// </summary>
        public GameMode CurrentGameMode { get; private set; }

        private void Awake()
        {
            // Every container and helper is built here, before Start sends the world-state
            // request, so the first handlers that run find their lists in place.
            instance = this;
            // Resets Time.timeScale to 1, so scaled timers in the match run at normal speed.
            Time.timeScale = 1f;
            this.CurrentGameMode = ServerConnector.CURRENT_GAMEMODE;
            // Registers with ServerConnector. OnDestroy later ends the anti-cheat session and
            // disconnects through the same connector.
            ServerConnector.Instance.AssignServerHandler(this);
            // Removes cars placed in the scene, except those flagged DONT_DELETE_ME, and every
            // Pickup, before any packet arrives. The handlers below then create cars and loot from
            // server data. Destroy takes effect at the end of the frame, so the objects still
            // exist for the rest of Awake.
            this.DeleteObjects();

            //Initiate Easy Anti-Cheat client
            Easy_AC_Client.SetServerHandler(this);

            // The game handler receives this instance, so it can call back into the handler's
            // public methods.
            m_GameHandler = new ClientGameHandler(this);
            m_LootDatabase = LootDatabase.Instance;
            m_CarDatabase = CarDatabase.Instance;
            m_CurseDatabase = CurseDatabase.Instance;
            m_MaterialDatabase = TABGMaterialDatabase.Instance;

            m_AlivePlayers = new List<TABGPlayerClient>();
            m_DeadPlayers = new List<TABGPlayerClient>();


            m_TeamsAlive = new TeamStandings();
            m_Weapons = new List<NetworkGun>();

            m_Cars = new List<TABGCarClient>();

            // Player update packets are queued through EnquePlayerUpdate. The queue is given
            // HandlePlayerUpdate as its callback, and Update runs the queue every frame.
            m_UpdateHandlerQueue = new ClientUpdateQueueHandler(this.HandlePlayerUpdate);
            m_SubScenesManager = UnityEngine.Object.FindObjectOfType<LoadMainWorldSubScenesAsync>();

            // Clears any spectated Player left over, so the match starts with no one spectated.
            Player.spectatingPlayer = null;
            // These indices are read from the serialized prefabs, so m_SoulDrop and m_BombDrop
            // must be assigned for Awake to finish.
            SOUL_ITEM_INDEX = m_SoulDrop.m_itemIndex;
            BOMB_ITEM_INDEX = m_BombDrop.m_itemIndex;

            ResultsStats.Reset();
        }

        private void Start()
        {
            // Start runs after this object's Awake, so the request goes out only once the lists
            // and databases are ready.
            this.RequestInit();
        }

        private void Update()
        {
            // A frame taking more than five seconds of unscaled time is logged as a freeze, with
            // its frame number and delta.
            if (Time.unscaledDeltaTime > 5f)
            {
                LandLog.Log("FREEZE FRAME DETECTED:    FRAME: " + Time.frameCount + " DELTA: " + Time.unscaledDeltaTime);
            }
            // The game handler and the queued player updates run first each frame, then loot
            // spawning, spectator input and the ping check.
            m_GameHandler.Run();
            m_UpdateHandlerQueue.Run();

            // Spawns at most one queued stub per frame, because the loop body ends in break. For
            // example, 30 stubs queued by one chunk entry take 30 frames to appear. Which stub
            // comes first follows the dictionary's enumeration order.
            foreach (var kvp in m_weaponsToSpawn)
            {
                WeaponStub stub = kvp.Value;
                this.SpawnWeapon(stub.UniqueIdentifier, stub.Index, stub.Quantity, stub.SpawnPosition);
                this.m_weaponsSpawnedThisFrame.Add(stub);
                break;
            }

            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            // Stubs are removed by their network index, which is also their dictionary key.
            for (int i = m_weaponsSpawnedThisFrame.Count - 1; i >= 0; i--)
            {
                m_weaponsToSpawn.Remove(m_weaponsSpawnedThisFrame[i].Index);
                m_weaponsSpawnedThisFrame.RemoveAt(i);
            }
            if (this.IsSpectating)
            {
                // In Deception every alive player can be cycled through. In other modes only
                // members of the local group can be.
                bool findAll = this.CurrentGameMode == GameMode.Deception;
                if (UnityEngine.Input.GetKeyDown(KeyCode.RightArrow))
                {
                    // The right arrow steps forward through the candidates and the left arrow
                    // steps back, each wrapping around at the ends.
                    this.SearchForNewSpectator(Additive: true, findAll);
                }
                else if (UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    this.SearchForNewSpectator(Additive: false, findAll);
                }
            }

            this.CheckForPing();
        }

        private void CheckForPing()
        {
            float currentTime = Time.unscaledTime;
            // Worked example: with the last ping sent at 10.0 s, the next one goes out on the
            // first frame where unscaled time is above 12.0 s, and that frame's time becomes the
            // new base.
            if(currentTime > (m_LastPingTime + PING_INTERVAL))
            {
                this.PingUnityServer();
                this.m_LastPingTime = currentTime;
            }
        }

        private void RequestInit()
        {
            // Sends the index ServerConnector holds as a one-byte reliable request.
            // HandlePlayerJoin recognises the local player by comparing a join packet's index with
            // this same value.
            byte index = ServerConnector.Instance.GetPlayerIndex();
            LandLog.LogError("Requesting WorldState: ");
            this.SendMessageToServer(EventCode.RequestWorldState, new byte[1] { index }, reliable: true);
        }

        private void DeleteObjects()
        {
            Car[] cars = FindObjectsOfType<Car>();
            // Both loops walk the arrays from FindObjectsOfType backwards and destroy objects
            // outright. Cars flagged DONT_DELETE_ME are the only scene objects left in place.
            for (int i = cars.Length - 1; i >= 0; i--)
            {
                if (!cars[i].DONT_DELETE_ME)
                {
                    UnityEngine.Object.Destroy(cars[i].gameObject);
                }
            }
            Pickup[] weapons = FindObjectsOfType<Pickup>();
            for (int i = weapons.Length - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(weapons[i].gameObject);
            }
        }

        private void SearchForSeats()
        {
            // Numbers every Seat in the scene by its position in the array FindObjectsOfType
            // returns.
            Seat[] seats = FindObjectsOfType<Seat>();
            for (int i = 0; i < seats.Length; i++)
            {
                seats[i].SetNetworkIndex(i);
            }
        }

        public TeamWrapper GetLocalTeam()
        {
            // Requires LocalPlayer to be set, and returns whatever m_TeamsAlive holds for the
            // local group, which may be null once that team is removed.
            return m_TeamsAlive.GetTeamWithIndex(LocalPlayer.GroupIndex);
        }

        public TeamStandings GetTeamStandings()
        {
            return m_TeamsAlive;
        }

        public TeamWrapper GetPlayersInTeam(byte teamIndex)
        {
            return m_TeamsAlive.GetTeamWithIndex(teamIndex);
        }

        public TABGPlayerClient GetPlayer(byte index)
        {
            // Only alive players are searched, so the index of a dead player returns null.
            return this.m_AlivePlayers.Find((p) => p.PlayerIndex == index);
        }

        public int GetTeamsAlive()
        {
            // Counts the team records still present in m_TeamsAlive; teams are removed when
            // emptied or reported dead.
            return this.m_TeamsAlive.GetNumberOfTeams();
        }

        public int GetPlayersAlive()
        {
            return this.m_AlivePlayers.Count;
        }

        #region UIActions

        public void AddOnChatMessagerecievedAction(System.Action<TABGPlayerClient, string> a)
        {
            // Handlers are combined with += and detached with -=; removing a delegate that was
            // never added leaves the list unchanged.
            this.m_OnChatMessageRecieved += a;
        }

        public void RemoveOnChatMessagerecievedAction(System.Action<TABGPlayerClient, string> a)
        {
            this.m_OnChatMessageRecieved -= a;
        }

        public void AddOnScoresChangedAction(System.Action a)
        {
            // Assigns rather than combines, so each call replaces the previous team-board handler.
            this.m_OnTeamBoardChangedAction = a;
        }

        public void AddOnSpectatorChangedAction(System.Action a)
        {
            this.m_OnSpectatorChangedAction += a;
        }

        public void AddOnPingChangedAction(System.Action<int> a)
        {
            this.m_OnPingChangedAction += a;
        }

        public void AddOnTeamScoresChanged(System.Action a)
        {
            this.m_OnTeamScoresChangedAction += a;
        }

        public void AddOnTeamMatesChangedAction(System.Action a)
        {
            this.m_OnTeamMatesUpdatedAction += a;
        }

        public void AddOnPlayerSpawnedAction(System.Action<TABGPlayerClient> a)
        {
            this.m_OnPlayerSpawnedAction += a;
        }

        public void AddOnPlayersUpdatedAction(System.Action a)
        {
            this.m_OnPlayersUpdatedAction += a;
        }

        public void AddOnTeamsUpdatedAction(System.Action a)
        {
            this.m_OnTeamsUpdatedAction += a;
        }

        public void AddOnGlobalFeedChangedAction(System.Action<string> a)
        {
            this.m_OnGlobalFeedAction += a;
        }

        public void AddOnKillFeedChangedAction(System.Action<TABGPlayerClient, TABGPlayerClient, int> a)
        {
            this.m_OnKillFeedAction += a;
        }

        public void AddOnKillEvent(System.Action<string, int> a)
        {
            this.m_OnKillAction += a;
        }

        public void AddShowScoreBoardAction(System.Action<float> a)
        {
            this.m_ShowScoreBoardForSecondsAction += a;
        }

        public void AddOnGameEnd(System.Action<string> a)
        {
            this.m_OnGameEndAction += a;
        }

        public void AddOnPlacementGiven(System.Action<byte, byte> a)
        {
            this.m_OnShowPlacementAction += a;
        }
        #endregion

        public void SpawnRingIn(RingSettings settings)
        {
            // The settings are copied into locals for the delegate below. SpawnRing then runs from
            // the coroutine after a zero real-time wait, not directly inside this call.
            float waitTime = settings.SpawnWaitTime;
            float[] sizes = settings.Sizes;
            float[] speeds = settings.Speeds;
            float baseTime = settings.BaseTime;
            Action spawnRingAction = delegate
            {
                this.SpawnRing(sizes, speeds, baseTime);
            };
            StartCoroutine(WaitThen(0f, spawnRingAction));
        }

        private void SpawnRing(float[] sizes, float[] speeds, float baseTime)
        {
            // A second call while a ring exists logs an error and returns, keeping the first ring.
            if (m_SpawnedRing != null)
            {
                LandLog.LogError("Trying to spawn several rings, not allowed...");
                return;
            }
            m_SpawnedRing = GameObject.Instantiate(m_TheRing).GetComponent<TheRing>();
            m_SpawnedRing.ringSizes = sizes;
            m_SpawnedRing.ringSpeeds = speeds;
            m_SpawnedRing.SetBaseTime(baseTime);
            // The ring reports the local player's death through OnRingDeath, which sends a
            // RingDeath message with the local index.
            m_SpawnedRing.AddOnRingDeathAction(this.OnRingDeath);
        }

        private IEnumerator WaitThen(float t, Action p)
        {
            // Waits in unscaled real time, so Time.timeScale does not stretch or stop the delay.
            yield return new WaitForSecondsRealtime(t);
            p.Invoke();
        }

        private IEnumerator WaitFramesThen(int frames, Action p)
        {
            // Each yield return null resumes on the next frame. With frames = 2 the action runs
            // two frames later; with 0 it runs as soon as the coroutine starts.
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            p.Invoke();
        }

        private Car GetCarPrefab(int carIndex)
        {
            CarDataEntry data = m_CarDatabase.GetDataEntry(carIndex);
            // An entry whose Index is int.MinValue counts as missing and gives null instead of a
            // prefab.
            if(data.Index == int.MinValue) { return null; }
            return data.prefab.GetComponent<Car>();
        }

        private Car SpawnCar(int carIndex, Vector3 carPos, Quaternion carRot)
        {
            GameObject spawnedCar = GameObject.Instantiate(m_CarDatabase.GetDataEntry(carIndex).prefab, carPos, carRot);
            Car c = spawnedCar.GetComponent<Car>();
            // Shifts the car so its mainRig, not its root, lands on carPos. Worked example:
            // spawned at x 10 with the rig 0.5 further along x, the root moves by -0.5 to x 9.5
            // and the rig ends at x 10.
            c.transform.position += c.transform.position - c.mainRig.position;
            return c;
        }

        private GameObject SpawnItem(int type, int index, int quantity, Vector3 pos)
        {
            // Removes every tracked entry with this network index before spawning. It loops
            // because more than one may be present, and each one's pickup object is destroyed if
            // it still exists.
            NetworkGun checkGun = FindWeapon(index);
            while (checkGun != null)
            {
                LandLog.Log("Duplicate Weapon " + index);
                m_Weapons.Remove(checkGun);
                if (checkGun.PickUpGun)
                {
                    GameObject.Destroy(checkGun.PickUpGun.gameObject);
                }
                checkGun = FindWeapon(index);
            }
            GameObject lootToSpawn = m_LootDatabase.GetDataEntry(type).prefab;
            GameObject spawnedWep = GameObject.Instantiate(lootToSpawn);
            if (spawnedWep == null)
            {
                LandLog.LogError("Cannot find loot with ID: " + type);
                return null;
            }
            // The rigidbody is made kinematic, so physics does not move the item away from pos.
            spawnedWep.GetComponent<Rigidbody>().isKinematic = true;
            spawnedWep.transform.position = pos;
            Pickup gun = spawnedWep.GetComponent<Pickup>();
            gun.m_quanitity = quantity;
            // The pickup gets the server's network index, and the same index keys the NetworkGun
            // record added below.
            gun.InitNetworkIndex(index);

            NetworkGun networkGun = new NetworkGun(gun, index, type);
            m_Weapons.Add(networkGun);
            return spawnedWep;
        }

        private void ActivateAllWeapons()
        {
            // Called when the local player leaves the plane. Every tracked pickup object is
            // switched on, so each entry must still have its object.
            foreach(NetworkGun wep in this.m_Weapons)
            {
                wep.PickUpGun.gameObject.SetActive(true);
            }
        }

        private void RespawnVisualCar(TABGCarClient oldCar)
        {
            // A car that still has its visual object only has its seats re-bound. Otherwise a new
            // Car is spawned at the origin, bound to the record, and its seats bound.
            if (oldCar.CarReference != null)
            {
                Seat[] existingSeats = oldCar.CarReference.GetComponentsInChildren<Seat>();
                oldCar.UpdateSeats(existingSeats);
                return;
            }
            Car newCar = SpawnCar(oldCar.CarIdentifier, Vector3.zero, Quaternion.identity);
            oldCar.UpdateVisualCar(newCar);
            Seat[] seats = newCar.GetComponentsInChildren<Seat>();
            oldCar.UpdateSeats(seats);

        }

        private TABGCarClient RespawnVisualCar(int index, Vector3 pos, Quaternion rot, float health)
        {
            // Same as the overload above, but the record is found by car index and a new visual
            // car is placed at pos and rot. Returns null, after logging, when no record has this
            // index.
            TABGCarClient oldCar = m_Cars.Find((c) => c.CarIndex == index);
            if (oldCar == null)
            {
                LandLog.LogError("Cant find car to replicate: " + index);
                return null;
            }
            if (oldCar.CarReference != null)
            {
                Seat[] existingSeats = oldCar.CarReference.GetComponentsInChildren<Seat>();
                oldCar.UpdateSeats(existingSeats);
                return oldCar;
            }
            Car newCar = SpawnCar(oldCar.CarIdentifier, pos, rot);
            oldCar.UpdateVisualCar(newCar);
            Seat[] seats = newCar.GetComponentsInChildren<Seat>();
            oldCar.UpdateSeats(seats);
            return oldCar;
        }

        private void SpawnGraveStone(string playerName, Vector3 position, string deathPhrase, int kills)
        {
            // The grave stone shows the player's name, the death phrase and a "KILLS: n" line
            // built from the kill count.
            GameObject graveStone = GameObject.Instantiate(m_PlayerGraveStone, position, Quaternion.identity);
            graveStone.GetComponentInChildren<GraveStoneInfoHandler>().Init(playerName, deathPhrase, "KILLS: " + kills);
        }

        private GameObject SpawnWeapon(int type, int index, int quantity, Vector3 pos)
        {
            // Returns null when the loot type is unknown. Unlike SpawnItem, the rigidbody is not
            // made kinematic, and the item is placed at pos.
            if(!m_LootDatabase.HasDataEntry(type)) { return null; }
            GameObject spawnedWeapon = GameObject.Instantiate(m_LootDatabase.GetDataEntry(type).prefab);
            if (spawnedWeapon == null)
            {
                LandLog.LogError("Cannot find loot with ID: " + type);
                return null;
            }
            spawnedWeapon.transform.position = pos;
            Pickup gun = spawnedWeapon.GetComponent<Pickup>();
            gun.InitNetworkIndex(index);
            // A prefab whose m_itemIndex differs from the requested type is corrected after an
            // error is logged, so the pickup reports the type the server sent.
            if(gun.m_itemIndex != type)
            {
                LandLog.LogError("Item index is wrong, Is: " + gun.m_itemIndex + " Excpecting: " + type);
                gun.m_itemIndex = type;
            }
            gun.m_quanitity = quantity;
            gun.SpawnStrip();

            // Pickups flagged NetworkSyncThis get a ProjectileSyncWatcher initialised with the
            // network index, so projectile sync events can reach them.
            if (gun.NetworkSyncThis)
            {
                spawnedWeapon.FetchComponent<ProjectileSyncWatcher>().Init(index, true);
            }

            NetworkGun networkGun = new NetworkGun(gun, index, type);

            // The old entry is looked up only after the new object exists. Only the first match is
            // replaced, and its object is destroyed before the new record is added.
            NetworkGun checkGun = FindWeapon(index);
            if (checkGun != null)
            {
                m_Weapons.Remove(checkGun);
                if (checkGun.PickUpGun)
                {
                    GameObject.Destroy(checkGun.PickUpGun.gameObject);
                }
            }
            m_Weapons.Add(networkGun);
            return spawnedWeapon;
        }

        public void RemoveSyncWatcher(int index)
        {
            // Unknown indices are ignored.
            if (m_ProjectileSyncInPlay.ContainsKey(index))
            {
                m_ProjectileSyncInPlay.Remove(index);
            }
        }

        public void AddSyncWatcher(ProjectileSyncWatcher watcher)
        {
            // A new index is added. An index already present is overwritten only when it is above
            // zero; otherwise the first watcher stays and an error is logged. For example, two
            // watchers both reporting index 0 leave the first in place.
            LandLog.Log("Adding syncwatcher: " + watcher.name + " ID: " + watcher.WatcherIndex);
            if (!m_ProjectileSyncInPlay.ContainsKey(watcher.WatcherIndex))
            {
                m_ProjectileSyncInPlay.Add(watcher.WatcherIndex, watcher);
            }
            else
            {
                if(watcher.WatcherIndex > 0)
                {
                    m_ProjectileSyncInPlay[watcher.WatcherIndex] = watcher;
                }
                else
                {
                    LandLog.LogError("Trying to add projkectile watcher but already exist!");
                }
            }
        }


        // A player has joined the matchh
        private void AddPlayer(TABGPlayerClient newPlayer)
        {
            // Appends to the alive list without checking for duplicates, registers the player's
            // team, and then raises the players-updated event.
            this.m_AlivePlayers.Add(newPlayer);
            AddTeam(newPlayer);
            this.m_OnPlayersUpdatedAction?.Invoke();
        }

        private void AddTeam(TABGPlayerClient client)
        {
            // Registers the player under its group and then raises both the teams and team-board
            // events.
            m_TeamsAlive.AddTeam(client.GroupIndex).AddPlayerToTeam(client);
            this.m_OnTeamsUpdatedAction?.Invoke();
            this.m_OnTeamBoardChangedAction?.Invoke();
        }

        private void RemovePlayerFromTeam(TABGPlayerClient player)
        {
            // Once the game has ended, team records are frozen. Otherwise the player leaves its
            // team, and a team left empty is removed entirely.
            if (GameEnded) { return; }
            byte groupIndex = player.GroupIndex;
            TeamWrapper team = m_TeamsAlive.GetTeamWithIndex(groupIndex);
            if (team != null)
            {
                team.RemovePlayerFromTeam(player);
                if (team.PlayersInTeam.Count <= 0)
                {
                    RemoveTeam(groupIndex);
                }
            }
            this.m_OnTeamBoardChangedAction?.Invoke();
        }

        private void RemoveTeam(byte team)
        {
            // Removing the team also raises the teams-updated event, so team counts in the UI
            // refresh.
            m_TeamsAlive.RemoveTeam(team);

            this.m_OnTeamsUpdatedAction?.Invoke();
        }

        private void RemovePlayer(TABGPlayerClient player, bool destroyPlayer = false)
        {
            // Removes the player from the alive list, or failing that from the dead list. The game
            // object is destroyed only when destroyPlayer is true and the object still exists.
            if(m_AlivePlayers.Contains(player))
            {
                m_AlivePlayers.Remove(player);
            }
            else if(m_DeadPlayers.Contains(player))
            {
                m_DeadPlayers.Remove(player);
            }
            if(destroyPlayer && player.PlayerObject != null)
            {
                GameObject.Destroy(player.PlayerObject);
            }
            this.m_OnPlayersUpdatedAction?.Invoke();
            
        }

        private void SpawnLocalPlayer(byte playerIndex, byte groupIndex, Vector3 pos, float rot, bool dev, int overrideColour = -1)
        {
            string colour = PlayFabManager.GetPlayerTitleData(PlayfabKeys.COLOUR_KEY);
            // An empty stored colour means index 0. Otherwise the text is parsed with int.Parse,
            // which throws on non-numeric text. An overrideColour of -1, the default, keeps the
            // stored value.
            int colourIndex = string.IsNullOrEmpty(colour) ? 0 : int.Parse(colour);
            LandLog.Log("Spawning LocalPlayer with groupIndex: " + groupIndex);
            if (overrideColour != -1)
            {
                colourIndex = overrideColour;
            }
            GameObject newPlayer = GameObject.Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0f, rot, 0f)));
            newPlayer.name = "(LOCAL)" + playerIndex + " : " + ServerConnector.PlayerName;
            // LocalPlayer is created before AddPlayer, so the alive list and the team records
            // contain the local player as well.
            LocalPlayer = new TABGPlayerClient(ServerConnector.PlayerName, playerIndex, groupIndex, dev, colourIndex);
            LocalPlayer.UpdateObject(newPlayer);
            //Network Player
            NetworkPlayer networkPlayer = newPlayer.FetchComponent<NetworkPlayer>();

            // Control is handed over with isMine true. RespawnPlayer passes false for remote
            // players.
            networkPlayer.GetControl(this, isMine: true, LocalPlayer);

            PlayerMaterialSwapper swapper = newPlayer.GetComponent<PlayerMaterialSwapper>();
            // In Deception the local player wears the colour-indexed deception material. In other
            // modes the prefab's material stays.
            if(this.CurrentGameMode == GameMode.Deception)
            {
                swapper.SetMaterial(this.m_MaterialDatabase.GetDeceptionMaterial(colourIndex));
            }
            AddPlayer(LocalPlayer);

            m_SpawnedPlayer = newPlayer;


            CharacterGearHandler newGearHandler = m_SpawnedPlayer.GetComponent<CharacterGearHandler>();
            if(newGearHandler == null)
            {
                LandLog.LogError("No GearHandler can be found on player: " + ServerConnector.PlayerName, m_SpawnedPlayer);
                return;
            }
            // PlayerGearData is a comma-separated list of integers; for example "3,17,42" becomes
            // {3, 17, 42}. A part that is not an integer makes int.Parse throw before any gear is
            // attached.
            int[] alreadyAttachedGear = Array.ConvertAll(PhotonServerConnector.PlayerGearData.Split(','), (g) => int.Parse(g));
            LocalPlayer.AssignGearData(alreadyAttachedGear);

            // Gear is cleared before attaching, so only the parsed list remains on the new object.
            newGearHandler.RemoveAllGear();
            newGearHandler.AttachGear(alreadyAttachedGear);

            if (this.m_OnPlayersUpdatedAction != null)
            {
                this.m_OnPlayersUpdatedAction.Invoke();
            }
            if(this.m_OnPlayerSpawnedAction != null)
            m_OnPlayerSpawnedAction?.Invoke(LocalPlayer);
        }

        private void SpawnRemotePlayer(string playerName, byte playerIndex, byte groupIndex, int[] gearData, bool dev, int colour, int weapon = int.MaxValue)
        {
            // Creates only the player record; no game object is made here. RespawnPlayer creates
            // one later, when a chunk, update, seat, drop or spectate packet finds PlayerObject
            // null.
            TABGPlayerClient client = new TABGPlayerClient(playerName, playerIndex, groupIndex, dev, colour);

            this.AddPlayer(client);

            // Compares with LocalPlayer's group, so the local player must already exist when
            // remote players are added.
            if (groupIndex == LocalPlayer.GroupIndex)
            {
                if (this.m_OnTeamMatesUpdatedAction != null)
                {
                    this.m_OnTeamMatesUpdatedAction.Invoke();
                }
            }
            client.AssignGearData(gearData);
            // int.MaxValue as the weapon means none. RespawnPlayer skips attaching a weapon for
            // that value.
            client.ChangeWeaponType(weapon);
        }

        private void AssignPlayersTeamIndex()
        {
            byte teamIndex = LocalPlayer.GroupIndex;
            // Only members of the local group are numbered, sorted by PlayerIndex and given team
            // slots 0 to 3. For example, indices 7, 3 and 12 get slots 1, 0 and 2. A fifth member
            // or more keeps whatever slot it had.
            List<TABGPlayerClient> playersInMyTeam = m_AlivePlayers.FindAll((p) => p.GroupIndex == teamIndex);
            playersInMyTeam = playersInMyTeam.OrderBy(g => g.PlayerIndex).ToList();
            byte amountOfPlayers = (byte)playersInMyTeam.Count;
            if (playersInMyTeam.Count > 4)
            {
                LandLog.Log("More players in a single team than 4 Just doing the first 4 for now...");
                amountOfPlayers = 4;
            }
            for (byte i = 0; i < amountOfPlayers; i++)
            {
                playersInMyTeam[i].SetPlayerTeamIndex(i);
            }
        }

        private void OnRingDeath()
        {
            // One byte, the local player's index, sent reliably.
            byte[] data = new byte[1] { LocalPlayer.PlayerIndex };
            this.SendMessageToServer(EventCode.RingDeath, data, reliable: true);
        }

        private void SyncRing(float timeTravelled)
        {
            // Both ring sync methods need m_SpawnedRing to exist; HandleRingUpdate calls them only
            // after m_Inited is set.
            m_SpawnedRing.SyncTime(timeTravelled);
        }

        private void GiveRingNewState(byte newState, Vector3 pos, float size)
        {
            m_SpawnedRing.SyncRing(newState, pos, size);
        }
        #region IncomingPackets

        public void HandleACMessage(ClientPackage data)
        {
            // The raw buffer is passed to the anti-cheat client unchanged.
            Easy_AC_Client.HandleACMessage(data.Buffer);
        }

        public void ClientSendACDataChannelRequest(byte[] data)
        {
            // Anti-cheat data is sent reliably under ACRequestedData.
            this.SendMessageToServer(EventCode.ACRequestedData, data, true);
        }


        public void HandleKickMessage(ClientPackage kickMessage)
        {
            // Only the first byte is used, shown as a numeric kick code in the global message box.
            string message = "Kick Code: " + kickMessage.Buffer[0];
            Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(message, null);
        }

        private IEnumerator IHandleProjectileSyncEvent(ClientPackage data)
        {
            // Waiting zero seconds still moves the rest of the handling out of the call that
            // started the coroutine.
            yield return new WaitForSeconds(0f);


            int syncIndex;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: an int sync index, a bool removed flag, three bytes that are
                    // skipped, then a type byte and a payload that depends on it.
                    syncIndex = reader.ReadInt32();
                    bool removed = reader.ReadBoolean();
                    reader.ReadBytes(3);
                    // A removal carries no payload. The watcher is unregistered and the coroutine
                    // ends.
                    if (removed)
                    {
                        this.RemoveSyncWatcher(syncIndex);
                        yield break;
                    }

                    // Events for watchers that are not registered are dropped without reading
                    // their payload.
                    if(!m_ProjectileSyncInPlay.ContainsKey(syncIndex))
                    {
                        yield break;
                    }


                    ProjectileSyncWatcher watcher = m_ProjectileSyncInPlay[syncIndex];

                    SyncProjectileDataType type = (SyncProjectileDataType)reader.ReadByte();

                    switch (type)
                    {
                        case SyncProjectileDataType.Int:
                            int syncedInt = reader.ReadInt32();
                            watcher.DoStuffWithInt(syncedInt);
                            break;
                        case SyncProjectileDataType.Byte:
                            byte syncedByte = reader.ReadByte();
                            watcher.DoStuffWithByte(syncedByte);
                            break;
                        case SyncProjectileDataType.ByteBool:
                            byte pairedByte = reader.ReadByte();
                            bool pairedBool = reader.ReadBoolean();
                            watcher.DoStuffWithByteBool(pairedByte, pairedBool);
                            break;
                        case SyncProjectileDataType.Vector3:
                            Vector3 syncedVector = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            watcher.DoStuffWithVector3(syncedVector);
                            break;
                        case SyncProjectileDataType.Vector3Vector3:
                            Vector3 firstVector = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            Vector3 secondVector = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            watcher.DoStuffWithTwoVector3(firstVector, secondVector);
                            break;
                        case SyncProjectileDataType.Float:
                            float syncedFloat = reader.ReadSingle();
                            watcher.DoStuffWithFloat(syncedFloat);
                            break;
                        case SyncProjectileDataType.Bool:
                            // This case reads a byte and treats only 1 as true. ByteBool uses
                            // ReadBoolean, which treats any nonzero byte as true.
                            bool syncedBool = reader.ReadByte() == 1;
                            watcher.DoStuffWithBool(syncedBool);
                            break;
                        case SyncProjectileDataType.RigidBody:
                            // The payload names a player and one of its rigidbodies. The watcher
                            // is not called when that player is not alive or has no network
                            // handler.
                            byte playerIndex = reader.ReadByte();
                            byte rigIndex = reader.ReadByte();
                            TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
                            if (player != null && player.NetworkPlayerHandler)
                            {
                                Rigidbody rig = player.NetworkPlayerHandler.GetRigidBody(rigIndex);
                                watcher.DoStuffWithRig(rig);
                            }
                            break;
                        case SyncProjectileDataType.RigidBodyVector3:
                            byte playerIndex2 = reader.ReadByte();
                            byte rigIndex2 = reader.ReadByte();
                            Vector3 rigVector = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

                            TABGPlayerClient player2 = this.FindAlivePlayer(playerIndex2);
                            if (player2 != null && player2.NetworkPlayerHandler)
                            {
                                Rigidbody rig = player2.NetworkPlayerHandler.GetRigidBody(rigIndex2);
                                watcher.DoStuffWithRigAndVector3(rig, rigVector);
                            }
                            break;
                        case SyncProjectileDataType.String:
                            break;
                        default:
                            break;
                    }
                }
            }

            // DoStuff runs after the typed callback, and only while the watcher is still
            // registered.
            if (m_ProjectileSyncInPlay.ContainsKey(syncIndex))
                m_ProjectileSyncInPlay[syncIndex].DoStuff();
        }

        public void HandleProjectileSyncEvent(ClientPackage data)
        {
            // Processing runs as a coroutine on this component, so it stops if this object is
            // destroyed before it finishes.
            this.StartCoroutine(IHandleProjectileSyncEvent(data));
        }

        public void HandlePlayerFireSyncReturn(ClientPackage data)
        {
            int localNetworkIndex;
            int newIndex;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the index the client registered the watcher under, then the index
                    // the server assigned.
                    localNetworkIndex = reader.ReadInt32();
                    newIndex = reader.ReadInt32();
                }
            }
            LandLog.Log("Localindex: " + localNetworkIndex + " NEw index: " + newIndex);
            if(!m_ProjectileSyncInPlay.ContainsKey(localNetworkIndex))
            {
                LandLog.LogError("Cannot find local sync index thing, index: " + localNetworkIndex);
                return;
            }
            ProjectileSyncWatcher syncWatcher = m_ProjectileSyncInPlay[localNetworkIndex];
            // The watcher is re-initialised with the server index, removed under the old key and
            // added under the new one. For example, local 5 and new 812 move the entry from key 5
            // to key 812.
            syncWatcher.Init(newIndex, true);
            m_ProjectileSyncInPlay.Remove(localNetworkIndex);
            m_ProjectileSyncInPlay.Add(newIndex, syncWatcher);
        }

        public void HandleSpellDropOpened(ClientPackage data)
        {
            int spellDropIndex;
            byte amountOfLoot;
            List<WeaponStub> stubs = new List<WeaponStub>();
            WorldDrop drop;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    spellDropIndex = reader.ReadInt32();
                    // The drop is looked up right after its index is read, so an unknown index
                    // throws before any loot is read. Every item then takes its spawn position
                    // from GetSpawnPos(0, 0).
                    drop = m_SpellDropsInPlay[spellDropIndex];
                    amountOfLoot = reader.ReadByte();
                    for (int i = 0; i < amountOfLoot; i++)
                    {
                        // Each item is an int network index, an int loot type and an int quantity.
                        int uniqueIdentifier = reader.ReadInt32();
                        int lootID = reader.ReadInt32();
                        int quantity = reader.ReadInt32();
                        // In WeaponStub, Index holds the network index and UniqueIdentifier the
                        // loot type, which is the order Update passes them to SpawnWeapon.
                        stubs.Add(new WeaponStub()
                        {
                            Index = uniqueIdentifier,
                            UniqueIdentifier = lootID,
                            Quantity = quantity,
                            SpawnPosition = drop.GetSpawnPos(0, 0),
                        });
                    }
                }
            }


            // The drop's open call runs first. The loot is only queued here and appears over the
            // following frames through Update.
            this.OpenSpellDrop(spellDropIndex);

            foreach (WeaponStub wep in stubs)
            {
                // Dictionary.Add throws for a network index that is already queued. The chunk
                // entry and join paths check ContainsKey first instead.
                this.m_weaponsToSpawn.Add(wep.Index, wep);
            }
        }

        private void OpenSpellDrop(int index)
        {
            m_SpellDropsInPlay[index].RecieveAndDoOpen();
        }

        public void HandleSpellDrop(ClientPackage data)
        {
            int spellBoxIndex;
            Vector3 pos;
            Curse.Rarity rarity;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: an int drop index, three floats for the position and a rarity byte.
                    spellBoxIndex = reader.ReadInt32();
                    pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    rarity = (Curse.Rarity)reader.ReadByte();
                }
            }
            this.SpawnSpellDrop(spellBoxIndex, pos, rarity);
        }

        private void SpawnSpellDrop(int index, Vector3 pos, Curse.Rarity rarity)
        {
            LandLog.Log("Spawning spell drop: " + index + " Pos: " + pos);
            WorldDrop drop = GameObject.Instantiate(m_SpellDrop, pos, Quaternion.identity).FetchComponent<WorldDrop>();
            drop.InitIndex(index, this);
            drop.Init(rarity);
            // Dictionary.Add throws if a drop with this index is already in play.
            m_SpellDropsInPlay.Add(index, drop);
        }

        private void HandleAddCurse(byte cursedPlayer, byte curseID)
        {
            TABGPlayerClient player = this.FindAlivePlayer(cursedPlayer);
            byte curseToAdd = curseID;
            // byte.MaxValue as the curse id means no curse and returns early. Otherwise the curse
            // is stored on the record, applied to the network player if one exists, and announced
            // in the global feed.
            if(curseToAdd == byte.MaxValue) { return; }
            Curse curse = this.m_CurseDatabase.GetCurseDataEntry(curseToAdd).curse;
            LandLog.Log("Adding curse: " + curse.curseName + " To player: " + player.PlayerName);
            player.AddCurse(curseToAdd);
            if(player.NetworkPlayerHandler != null)
            {
                player.NetworkPlayerHandler.AddCurse(curseToAdd, true);
            }
            this.m_OnGlobalFeedAction?.Invoke(player.PlayerName + " RECIEVED THE CURSE OF: " + curse.curseName);
        }

        private void HandleRemoveCurse(byte cleansedPlayer, byte curseToCleanse)
        {
            TABGPlayerClient player = this.FindAlivePlayer(cleansedPlayer);
            byte curseID = curseToCleanse;
            // byte.MaxValue means nothing to cleanse. The curse is removed from the record and,
            // when present, from the network player, and the cleanse is announced in the global
            // feed.
            if (curseID == byte.MaxValue) { return; }
            Curse curse = this.m_CurseDatabase.GetCurseDataEntry(curseID).curse;
            LandLog.Log("Cleansing curse: " + curse.curseName+ " To player: " + player.PlayerName);
            player.RemoveCurse(curseID);
            if (player.NetworkPlayerHandler != null)
            {
                player.NetworkPlayerHandler.RemoveCurse(curse);
            }
            this.m_OnGlobalFeedAction?.Invoke(player.PlayerName + " WAS CLEANSED OF: " + curse.curseName);
        }

        private void HandleAddBlessing(byte blessedPlayer, int b1, int b2, int b3)
        {
            TABGPlayerClient player = this.FindAlivePlayer(blessedPlayer);
            if(player == null) { return; }
            Curse c1 = null;
            Curse c2 = null;
            Curse c3 = null;
            // -1 in a slot means empty. Other values are loot identifiers whose prefab carries a
            // BlessingPickup, and its currentBlessing is the Curse applied.
            if(b1 != -1)
            {
                c1 = this.m_LootDatabase.GetDataEntry(b1).prefab.GetComponent<BlessingPickup>().currentBlessing;
            }
            if (b2 != -1)
            {
                c2 = this.m_LootDatabase.GetDataEntry(b2).prefab.GetComponent<BlessingPickup>().currentBlessing;
            }
            if (b3 != -1)
            {
                c3 = this.m_LootDatabase.GetDataEntry(b3).prefab.GetComponent<BlessingPickup>().currentBlessing;
            }
            // The record stores the raw identifiers, while the network player gets the resolved
            // Curse objects, with null for empty slots.
            player.ReplaceBlessings(b1, b2, b3);

            if (player.NetworkPlayerHandler != null)
            {
                player.NetworkPlayerHandler.ReplaceBlessings(c1, c2, c3);
            }
        }

        public void HandleTakeDamageEvent(ClientPackage data)
        {
        }

        public void HandleMoneyChanged(ClientPackage data)
        {
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Every earner entry is read so the stream stays aligned. Only the local
                    // player's entry updates GM_Money, and only when that system exists in the
                    // scene.
                    byte amountEarners = reader.ReadByte();
                    for (int i = 0; i < amountEarners; i++)
                    {
                        byte player = reader.ReadByte();
                        int money = reader.ReadInt32();
                        if(player == LocalPlayer.PlayerIndex)
                        {
                            GM_Money moneySystem = GM_Money.instance;

                            if(moneySystem)
                                moneySystem.MoneyChanged(money);
                        }
                        LandLog.Log("PLayer: " + player + "Money: " + money);
                    }
                }
            }
        }

        public void HandleScoresChanged(ClientPackage data)
        {
            List<bool[]> roundsWon = new List<bool[]>();
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Each side is a byte count followed by that many bools, one per round. For
                    // example, bytes 2, 3,1,0,1, 3,0,1,0 give {true,false,true} and
                    // {false,true,false}.
                    var sides = reader.ReadByte();
                    for (int i = 0; i < sides; i++)
                    {
                        bool[] rounds = new bool[reader.ReadByte()];
                        for (int j = 0; j < rounds.Length; j++)
                        {
                            rounds[j] = reader.ReadBoolean();
                        }
                        roundsWon.Add(rounds);
                    }
                }
            }


            // Only the first two sides are passed to the point counter, and only when one exists
            // in the scene.
            GM_PointCounter.instance?.SetPoints(roundsWon[0], roundsWon[1]);
        }

        public void HandleLootDrop(ClientPackage data)
        {
            int lootID, networkIndex;
            int quantity = 1;
            Vector3 pos = default(Vector3);
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: three floats for the position, the loot type, then the network
                    // index. The quantity is fixed at 1 for this packet.
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                    lootID = reader.ReadInt32();
                    networkIndex = reader.ReadInt32();
                }
            }
            this.SpawnItem(lootID, networkIndex, quantity, pos);
        }

        public void HandleSoulDrop(ClientPackage data)
        {
            int soulType = SOUL_ITEM_INDEX;
            byte indexOfDeadPlayer;
            int quantity = 1;
            Vector3 pos = default(Vector3);
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the dead player's index, three floats for the position, then the
                    // soul's network index.
                    indexOfDeadPlayer = reader.ReadByte();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                    int itemNetworkIndex = reader.ReadInt32();
                    this.FindDeadPlayer(indexOfDeadPlayer);
                    // The soul is spawned as the SOUL_ITEM_INDEX loot type, thrown on a trajectory
                    // seeded by its network index, and recorded against the dead player in
                    // m_SoulsInPlay.
                    GameObject spawnedItem = SpawnItem(soulType, itemNetworkIndex, quantity, pos);
                    this.DoTrejectoryForLootItem(spawnedItem, itemNetworkIndex);
                    this.AddSoul(itemNetworkIndex, indexOfDeadPlayer);
                }
            }
        }

        public void HandleCurseCleansed(ClientPackage data)
        {
            byte inflictedPlayer;
            byte curseIndex;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Two bytes: the player to cleanse and the curse id, with byte.MaxValue
                    // meaning none.
                    inflictedPlayer = reader.ReadByte();
                    curseIndex = reader.ReadByte();
                }
            }

            this.HandleRemoveCurse(inflictedPlayer, curseIndex);
        }

        public void HandleBlessingRecieved(ClientPackage data)
        {
            byte summonedPlayer;
            int b0, b1, b2;

            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // A player byte followed by three int loot identifiers, one per blessing slot.
                    summonedPlayer = reader.ReadByte();
                    b0 = reader.ReadInt32();
                    b1 = reader.ReadInt32();
                    b2 = reader.ReadInt32();
                }
            }

            this.HandleAddBlessing(summonedPlayer, b0, b1, b2);
        }

        public void HandleCatchPhrase(ClientPackage data)
        {
            LandLog.Log("Recieved catchphrase!");
            byte saidPhrasePlayerIndex;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    saidPhrasePlayerIndex = reader.ReadByte();
                }
            }
            // The packet carries only the speaker's index. The words, voice and pitch are taken
            // from fields already on that player record.
            TABGPlayerClient player = this.FindAlivePlayer(saidPhrasePlayerIndex);
            if(player == null)
            {
                LandLog.LogError($"Got catchphrase package but could not find player with index: {saidPhrasePlayerIndex}");
                return;
            }
            player.NetworkPlayerHandler?.HandleCatchPhrase(player.catchphraseWords, player.catchphraseVoice, player.catchphrasePitch);
        }

        private void AddSoul(int index, byte player)
        {
            // The soul's network index maps to the index of the player it dropped from. A repeated
            // index is logged and the first mapping kept.
            if (m_SoulsInPlay.ContainsKey(index))
            {
                LandLog.Log("Soul: " + index + " Is Already In Play!?");
            }
            else
            {
                m_SoulsInPlay.Add(index, player);
            }
        }

        public void HandlePlayerEffect(ClientPackage data)
        {
            WeaponEffect effect;
            float strength = 0f;
            byte targetIndex;
            byte effectSenderIndex = 0;
            byte effectIndex = 0;
            float extraVal = 0f;
            float extraVal2 = 0f;
            Vector3 extraV3 = Vector3.zero;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    targetIndex = reader.ReadByte();
                    effect = (WeaponEffect)reader.ReadByte();
                    // Misc carries a sender, an effect index and two floats, in the order
                    // ClientDoMiscEffect writes amount then duration. PlayerEffectVector3 carries
                    // a sender, an effect index and a vector. Any other effect carries only a
                    // strength float.
                    if (effect == WeaponEffect.Misc)
                    {
                        effectSenderIndex = reader.ReadByte();
                        effectIndex = reader.ReadByte();
                        extraVal2 = reader.ReadSingle();
                        extraVal = reader.ReadSingle();
                    }
                    else if (effect == WeaponEffect.PlayerEffectVector3)
                    {
                        effectSenderIndex = reader.ReadByte();
                        effectIndex = reader.ReadByte();
                        extraV3.x = reader.ReadSingle();
                        extraV3.y = reader.ReadSingle();
                        extraV3.z = reader.ReadSingle();
                    }
                    else
                    {
                        strength = reader.ReadSingle();
                    }
                }
            }

            TABGPlayerClient player = this.FindAlivePlayer(targetIndex);
            if(player == null)
            {
                LandLog.LogError("Cant find player getting effect: " + targetIndex);
                return;
            }
            NetworkPlayer target = player.NetworkPlayerHandler;
            if (target != null)
            {
                if (effect == WeaponEffect.Misc)
                {
                    TABGPlayerClient effectSender = this.FindAlivePlayer(effectSenderIndex);
                    // extraVal2 holds the first float and extraVal the second. The sender is
                    // looked up among the alive and may be null.
                    target.AddMiscEffect((PlayerEffectType)effectIndex, extraVal2, extraVal, effectSender);
                }
                else if (effect == WeaponEffect.PlayerEffectVector3)
                {
                    TABGPlayerClient effectSender = this.FindAlivePlayer(effectSenderIndex);
                    target.AddMiscEffectVector3((PlayerEffectType)effectIndex, extraV3, effectSender);
                }
                else
                {
                    // Plain effects use Vector3.up as their direction.
                    target.AddEffect(effect, strength, Vector3.up);
                }
            }
        }

        public void HandlePlayerStateChanged(ClientPackage data)
        {
            byte[] buffer = data.Buffer;
            // Two raw bytes, the player index and the state, which is the layout
            // SendLocalPlayerState writes.
            byte index = buffer[0];
            TABGPlayerState playerState = (TABGPlayerState)buffer[1];
            TABGPlayerClient player = this.FindAlivePlayer(index);
            if(player == null)
            {
                LandLog.LogError("Cant find player with index: " + index);
                return;
            }
            // The record's state is updated first, so the network player reads the new value when
            // asked to refresh.
            player.UpdatePlayerState(playerState);
            if(player.NetworkPlayerHandler != null)
            {
                player.NetworkPlayerHandler.UpdatePlayerState();
            }
        }

        public void HandlePlayerGearChange(ClientPackage data)
        {
            if (!m_Inited)
            {
                return;
            }
            byte playerIndex;
            int[] newGear;
            int gearCount;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    playerIndex = reader.ReadByte();
                    // The local player's own gear change is ignored. The layout matches
                    // ClientChangeGear: index byte, int count, then the gear ints.
                    if (playerIndex == LocalPlayer.PlayerIndex) { return; }
                    // ReadLength rejects a count whose ints would not fit in the remaining bytes,
                    // before the array is allocated.
                    gearCount = ReadLength(reader, sizeof(int));
                    newGear = new int[gearCount];
                    for (int i = 0; i < gearCount; i++)
                    {
                        newGear[i] = reader.ReadInt32();
                    }
                }
            }
            TABGPlayerClient player = FindAlivePlayer(playerIndex);
            if (player == null)
            {
                LandLog.LogError("Cant fin dplayer changing gear: " + playerIndex);
                return;
            }
            if (player.NetworkPlayerHandler)
            {
                player.NetworkPlayerHandler.ChangeGear(newGear);
            }
        }

        public void HandlePlayerLand(ClientPackage data)
        {
            byte networkIndex;
            Vector3 pos;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    networkIndex = reader.ReadByte();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                }
            }
            // Players who are not alive, have no object or no Skydiving component are ignored.
            // Otherwise the landing is applied at the received position.
            TABGPlayerClient playerWhoLanded = this.FindAlivePlayer(networkIndex);
            if (playerWhoLanded != null)
            {
                GameObject playerObject = playerWhoLanded.PlayerObject;
                if (playerObject)
                {
                    Skydiving skydiveComp = playerObject.GetComponent<Skydiving>();
                    if (skydiveComp)
                    {
                        skydiveComp.NetworkLand(pos);
                    }
                }
            }
        }

        public void HandlePlaneUpdate(ClientPackage data)
        {
            float progress;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    progress = reader.ReadSingle();
                }
            }
            // Progress arriving before the plane exists is dropped.
            if(m_SpawnedPlane != null)
                this.m_SpawnedPlane.SyncProgress(progress);
        }


        public void KillLocalPlayer()
        {
            byte[] buffer = new byte[1];
            using (MemoryStream stream = new MemoryStream(buffer))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // A one-byte buffer holding the local index, sent reliably as PlayerDead.
                    writer.Write(LocalPlayer.PlayerIndex);
                }
            }
            this.SendMessageToServer(EventCode.PlayerDead, buffer, reliable: true);
        }

        public void HandleRingUpdate(ClientPackage data)
        {
            if (!m_Inited) { return; }
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // The type byte selects the payload. 0 syncs the travelled time, 1 sets a new
                    // state with position and size, and 2 starts the ring moving.
                    byte type = reader.ReadByte();
                    if (type == 1)
                    {
                        byte state = reader.ReadByte();
                        Vector3 pos = Vector3.zero;
                        pos.x = reader.ReadSingle();
                        pos.y = reader.ReadSingle();
                        pos.z = reader.ReadSingle();
                        float size = reader.ReadSingle();
                        GiveRingNewState(state, pos, size);
                    }
                    else if (type == 0)
                    {
                        float timeTravelled = reader.ReadSingle();
                        SyncRing(timeTravelled);
                    }
                    else if (type == 2)
                    {
                        m_SpawnedRing.StartMoving();
                    }
                }
            }

        }

        public void HandleSpectatorForce(ClientPackage data)
        {
            byte specIndex;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    specIndex = reader.ReadByte();
                }
            }
            // byte.MaxValue means there is no one to spectate. The spectator screen is shown and
            // the current spectated player is kept.
            if(specIndex == byte.MaxValue)
            {
                LandLog.Log("No player to spectate, wating!");
                this.EnableSpectatorScreen();
                return;
            }
            // An index that is not alive is logged and ignored. Otherwise the camera switches to
            // that player through AssignNewSpectator.
            TABGPlayerClient player = FindAlivePlayer(specIndex);
            if (player == null)
            {
                LandLog.LogError("Cant find player to spectate with index: " + specIndex);
                return;
            }
            LandLog.Log("Forcing to spectate: " + specIndex);
            this.AssignNewSpectator(player);
        }

        public void HandleGraveStoneSpawned(ClientPackage data)
        {
            TABGPlayerClient player;
            byte amount;
            byte index;
            Vector3 pos;
            int length;
            byte[] deathPhraseBytes;
            byte kills;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Each entry is a player index, three floats for the position, a
                    // length-checked phrase, then a kill count byte. Entries for unknown players
                    // are fully read before being skipped, so the next entry stays aligned.
                    amount = reader.ReadByte();
                    for (int i = 0; i < amount; i++)
                    {
                        index = reader.ReadByte();
                        pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        length = ReadLength(reader, sizeof(byte));
                        deathPhraseBytes = reader.ReadBytes(length);
                        kills = reader.ReadByte();
                        // FindPlayer searches both alive and dead players, because grave stones
                        // are for players who have died.
                        player = this.FindPlayer(index);
                        if (player == null)
                        {
                            LandLog.LogError("Cant find player when spawning ghravestone: " + index);
                            continue;
                        }
                        // The death phrase bytes are decoded as UTF-16 (Encoding.Unicode).
                        this.SpawnGraveStone(player.PlayerName, pos, Encoding.Unicode.GetString(deathPhraseBytes), kills);
                    }
                }
            }
        }


        public void HandleNetworkPlayerTransmittedPackage(ClientPackage data)
        {
            byte[] buffer = data.Buffer;
            // Byte 0 is the player whose network handler gets the data, byte 1 the transmitter
            // index, and the rest is the payload.
            byte playerIndex = buffer[0];
            TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
            if(player == null)
            {
                LandLog.LogError("Cant find player!");
                return;
            }
            if(player.NetworkPlayerHandler != null)
            {
                // Everything after the first two bytes is copied. For example, a 5-byte buffer
                // gives a 3-byte payload starting at offset 2, and a 2-byte buffer gives an empty
                // one.
                byte[] transmittedData = new byte[buffer.Length - 2];
                if (transmittedData.Length > 0)
                {
                    Array.Copy(buffer, 2, transmittedData, 0, transmittedData.Length);
                }
                byte transmitterIndex = buffer[1];
                player.NetworkPlayerHandler.RecieveTransmittedPackage(transmitterIndex, transmittedData);
            }
        }

        public void HandlePlayerDead(ClientPackage data)
        {
            byte victimIndex;
            byte killerIndex;
            byte spectateIndex;
            byte nameDataLength;
            string victimName;
            int weaponType;
            bool ringDeath;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: victim, killer and spectate index bytes, a byte name length with
                    // UTF-16 name bytes, an int weapon type, then a ring-death bool.
                    victimIndex = reader.ReadByte();
                    killerIndex = reader.ReadByte();
                    spectateIndex = reader.ReadByte();
                    nameDataLength = reader.ReadByte();
                    victimName = Encoding.Unicode.GetString(reader.ReadBytes(nameDataLength));
                    weaponType = reader.ReadInt32();
                    ringDeath = reader.ReadBoolean();
                }
            }


            // The victim is looked up only among the alive, so a repeated death packet finds null
            // and skips the state change below. The killer may be alive or dead.
            TABGPlayerClient deadPlayer = FindAlivePlayer(victimIndex);
            TABGPlayerClient killerPlayer = FindPlayer(killerIndex);
            // Spectating is sampled before anything changes, so kill credit below goes to the
            // player being watched when the packet arrived.
            bool isSpectating = this.IsSpectating;



            // Local death: a ring death only logs. Otherwise the kill-feed message depends on
            // whether the killer is the local player, a teammate or someone else, and the death is
            // recorded in ResultsStats.
            if (victimIndex == LocalPlayer.PlayerIndex)
            {
                string killerName = (killerPlayer != null) ? killerPlayer.PlayerName : "Player";
                if (ringDeath)
                {
                    LandLog.Log("Got Ring Death from Server!");
                }
                else
                {
                    string killMessage;
                    if (killerPlayer != null)
                    {
                        if(killerPlayer.PlayerIndex == LocalPlayer.PlayerIndex)
                        {
                            killMessage = "<color=red> YOU COMMITTED SUICIDE </color>";
                            this.m_OnKillAction.Invoke(killMessage, -1);
                        }
                        else if (killerPlayer.GroupIndex == LocalPlayer.GroupIndex)
                        {
                            killMessage = "<color=red> YOU WERE TEAM KILLED BY </color>" + killerName;
                            this.m_OnKillAction.Invoke(killMessage, -1);
                        }
                        else
                        {
                            killMessage = "YOU WERE KILLED BY " + killerName;
                            this.m_OnKillAction.Invoke(killMessage, -1);
                        }

                        // A known killer is recorded with its Epic name and gear. An unknown
                        // killer is recorded by the name "Player" with no account data.
                        ResultsStats.AddDeath(new ResultsStats.KillInformation(killerName, killerPlayer.EpicUserName, killerPlayer.GearData, weaponType));
                    }
                    else
                    {
                        killMessage = "YOU WERE KILLED BY " + killerName;
                        this.m_OnKillAction.Invoke(killMessage, -1);
                        ResultsStats.AddDeath(new ResultsStats.KillInformation(killerName, null, null, weaponType));
                    }
                }
                // byte.MaxValue means no spectate target. 254 takes the boss-fight path. Any other
                // value is the index of the player to spectate.
                if (spectateIndex != byte.MaxValue)
                {
                    if (spectateIndex == 254)
                    {
                        Action doBossFight = delegate
                        {
                            // Six seconds later the local player object is destroyed and the
                            // scene's BossParent enables the boss.
                            GameObject.Destroy(LocalPlayer.PlayerObject);
                            FindObjectOfType<BossParent>().EnableBoss();
                        };
                        StartCoroutine(WaitThen(6f, doBossFight));
                    }
                    else
                    {
                        // m_SpectatingPlayer is set at once, so IsSpectating is true from here,
                        // while the camera switch through AssignNewSpectator waits four seconds.
                        this.m_SpectatingPlayer = FindAlivePlayer(spectateIndex);

                        Action assignNewSpec = delegate
                        {
                            this.AssignNewSpectator(spectateIndex);
                        };
                        StartCoroutine(WaitThen(4f, assignNewSpec));
                        LandLog.LogError("Local player died but is assigned a spectator: " + spectateIndex);
                    }
                }
            }


            

            if (deadPlayer != null)
            {
                // The victim is killed on its record and network handler, then moved from the
                // alive list to the dead list without creating duplicates.
                deadPlayer.Kill();

                if (deadPlayer.NetworkPlayerHandler != null)
                {
                    deadPlayer.NetworkPlayerHandler.Die();
                }

                if (this.m_AlivePlayers.Contains(deadPlayer)) { this.m_AlivePlayers.Remove(deadPlayer); }
                if (!this.m_DeadPlayers.Contains(deadPlayer)) { this.m_DeadPlayers.Add(deadPlayer); }
            }

            if(this.m_OnKillFeedAction != null)
            {
                this.m_OnKillFeedAction.Invoke(killerPlayer, deadPlayer, weaponType);
            }

            if (this.m_OnPlayersUpdatedAction != null)
            {
                this.m_OnPlayersUpdatedAction.Invoke();
            }

            // 255 equals be nobody
            if (killerIndex != byte.MaxValue)
            {

                // Kill credit goes to the local player, or to the spectated player while
                // spectating. A kill is added only when that player is the killer and the local
                // player is not the victim.
                TABGPlayerClient playerToAddKillFor = this.LocalPlayer;
                if (isSpectating)
                {
                    playerToAddKillFor = this.m_SpectatingPlayer;
                }
                if (killerIndex == playerToAddKillFor.PlayerIndex)
                {
                    if (victimIndex != this.LocalPlayer.PlayerIndex)
                    {
                        // A victim already gone from the alive list still gives a kill, recorded
                        // with only its name.
                        if (deadPlayer == null)
                        {
                            playerToAddKillFor.AddKill();
                            ResultsStats.AddKill(new ResultsStats.KillInformation(victimName, null, null, weaponType));
                            m_OnKillAction.Invoke("YOU KILLED " + victimName, playerToAddKillFor.NumberOfKills);
                        }
                        else if (deadPlayer.GroupIndex != this.LocalPlayer.GroupIndex)
                        {
                            ResultsStats.AddKill(new ResultsStats.KillInformation(victimName, deadPlayer.EpicUserName, deadPlayer.GearData, weaponType));
                            playerToAddKillFor.AddKill();
                            m_OnKillAction.Invoke("YOU KILLED " + victimName, playerToAddKillFor.NumberOfKills);
                        }
                        else
                        {
                            // A teamkill by the credited player shows a message but adds no kill.
                            m_OnKillAction.Invoke("YOU TEAMKILLED " + victimName, playerToAddKillFor.NumberOfKills);
                        }
                    }
                }
                else if (killerPlayer != null && deadPlayer != null && deadPlayer.GroupIndex != killerPlayer.GroupIndex)
                {

                    // Kills by other players on enemies are tallied on the killer's record;
                    // teamkills are not.
                    killerPlayer.AddKill();
                }
            }
            // In Brawl a teamkill, or a death with no killer (255), only adds a death to the
            // victim's team. A kill of an enemy also adds a kill to the killer's team. A repeated
            // death message, whose victim is no longer alive, adds nothing.
            if (this.CurrentGameMode == GameMode.Brawl && deadPlayer != null)
            {
                if (killerPlayer == null || killerPlayer.GroupIndex == deadPlayer.GroupIndex)
                {
                    this.m_TeamsAlive.GetTeamWithIndex(deadPlayer.GroupIndex).AddDeath();
                }
                else
                {
                    this.m_TeamsAlive.GetTeamWithIndex(deadPlayer.GroupIndex).AddDeath();
                    this.m_TeamsAlive.GetTeamWithIndex(killerPlayer.GroupIndex).AddKill();
                }

            }

            if (this.m_OnTeamScoresChangedAction != null)
            {
                this.m_OnTeamScoresChangedAction.Invoke();
            }
        }

        public void HandleTeamDead(ClientPackage data)
        {
            byte deadTeamIndex, winningTeam, amountOfPlayers;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the dead team, the byte passed below as the placement, a player
                    // count, then a victim and killer byte pair per player.
                    deadTeamIndex = reader.ReadByte();
                    winningTeam = reader.ReadByte();
                    amountOfPlayers = reader.ReadByte();
                    byte killer, victimIndex;
                    for (int i = 0; i < amountOfPlayers; i++)
                    {
                        victimIndex = reader.ReadByte();
                        killer = reader.ReadByte();
                        // Kill credit goes to the local player only for members of other teams
                        // whose killer is the local player. Every pair is still read, so the
                        // stream stays aligned.
                        if (deadTeamIndex != this.LocalPlayer.GroupIndex)
                        {
                            TABGPlayerClient victim = this.FindAlivePlayer(victimIndex);
                            if (killer == this.LocalPlayer.PlayerIndex)
                            {
                                string victimName = "SOMEONE";
                                if (victim != null)
                                {
                                    victimName = victim.PlayerName;
                                }
                                // The packet has no weapon type, so the local player's current
                                // weapon type is recorded.
                                ResultsStats.AddKill(new ResultsStats.KillInformation(victimName, victim?.EpicUserName, victim?.GearData, LocalPlayer.WeaponType));
                                LocalPlayer.AddKill();
                                this.m_OnKillAction.Invoke("YOU KILLED " + victimName, LocalPlayer.NumberOfKills);
                            }
                        }
                    }
                }
            }

            LandLog.Log($"Handling Team Dead! {deadTeamIndex} Local PLayer Team Index: {this.LocalPlayer.GroupIndex}");
            // Only the dead team's members who are still alive are collected. Each one is killed
            // and removed from the player lists entirely, not moved to the dead list.
            List<TABGPlayerClient> deadTeam = this.FindGroup(deadTeamIndex, false);
            int deadTeamCount = deadTeam.Count;
            // GameEnded is set before the loop when the dead team is the local group.
            if(deadTeamIndex == this.LocalPlayer.GroupIndex) { this.GameEnded = true; }
            for (int i = 0; i < deadTeamCount; i++)
            {
                NetworkPlayer network = deadTeam[i].NetworkPlayerHandler;
                if (network != null)
                {
                    network.Die();
                }
                deadTeam[i].Kill();
                this.RemovePlayer(deadTeam[i]);
            }
            RemoveTeam(deadTeamIndex);
            if (deadTeamIndex != this.LocalPlayer.GroupIndex)
            {
                return;
            }
            if (this.IsSpectating)
            {
                InventoryUI.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Death, 2f);
            }
            // Reached only for the local team. The byte read as winningTeam is passed to
            // GivePlacement as the placement, with no winner index.
            this.GivePlacement(winningTeam, byte.MaxValue);
        }

        public void HandleMarkerRecieved(ClientPackage data)
        {
            byte playerIndex;
            MarkerActionType action;
            Vector3 position, normal;
            MarkerType type = MarkerType.Marker;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    playerIndex = reader.ReadByte();
                    // Only markers from alive teammates other than the local player are handled.
                    // The method returns before reading the rest of the packet otherwise.
                    TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
                    if (player == null)
                    {
                        return;
                    }
                    if (player.GroupIndex != this.LocalPlayer.GroupIndex)
                    {
                        return;
                    }
                    if (player == this.LocalPlayer)
                    {
                        return;
                    }
                    action = (MarkerActionType)reader.ReadByte();
                    if (action == MarkerActionType.Add)
                    {
                        // An Add carries a position, a normal and a marker type byte, matching the
                        // layout ClientAddMarker writes.
                        position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        normal = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        type = (MarkerType)reader.ReadByte();
                        m_GameHandler.OnMarkerAdded(player, position, normal, type);
                    }
                    else if (action == MarkerActionType.Remove)
                    {
                        // Removal is keyed by the sender's PlayerTeamIndex, the 0 to 3 slot given
                        // out by AssignPlayersTeamIndex.
                        m_GameHandler.OnMarkerRemoved(player.PlayerTeamIndex);
                    }
                }
            }
        }

        public void HandlePingRecieved(ClientPackage data)
        {
            // The first four bytes are the token sent by a ping. PingHandler turns the echo into a
            // ping value, and only values above zero reach the UI.
            int ping = PingHandler.PingMessageRecieved(BitConverter.ToInt32(data.Buffer, 0));
            if(ping > 0)
            if(this.m_OnPingChangedAction != null)
                this.m_OnPingChangedAction?.Invoke(ping);
        }

        public void HandleSeatAccept(ClientPackage data)
        {
            byte playerIndex;
            int carIndex;
            int seatIndex;
            SeatAction actions;
            Vector3 pos = default;
            Quaternion rot = default;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: a player byte, an int car index, an int seat index and an action
                    // byte. GetIn adds a position and a packed rotation.
                    playerIndex = reader.ReadByte();
                    carIndex = reader.ReadInt32();
                    seatIndex = reader.ReadInt32();
                    actions = (SeatAction)reader.ReadByte();
                    if (actions == SeatAction.GetIn)
                    {
                        pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        byte rotIdentifier = reader.ReadByte();
                        // An identifier of 4 or more builds the rotation from that byte alone.
                        // Below 4, six more bytes follow. Every packed rotation read in this class
                        // uses the same scheme.
                        if (rotIdentifier >= 4)
                        {
                            rot = NetworkOptimizationHelper.ConstructQuaternion(rotIdentifier);
                        }
                        else
                        {
                            rot = NetworkOptimizationHelper.ConstructQuaternion(rotIdentifier, reader.ReadBytes(6));
                        }

                    }
                }
            }

            TABGPlayerClient player = FindAlivePlayer(playerIndex);
            TABGCarClient newCar = m_Cars.Find((c) => c.CarIndex == carIndex);
            // A record without a visual car gets one spawned at the origin before its seat is
            // searched.
            if(newCar.CarReference == null)
            {
                LandLog.LogError("Seat Accept but Car Is Null, Respawning Car...");
                this.RespawnVisualCar(newCar);
            }
            TABGClientSeat updatedSeat = newCar.FindSeat(seatIndex);
            if (player == null)
            {
                LandLog.LogError("Cannot find Player: " + playerIndex);
            }
            if (updatedSeat == null)
            {
                LandLog.LogError("Cannot find Seat with index: " + seatIndex);
                return;
            }
            if (player != null)
            {
                if(player.PlayerObject == null)
                {
                    LandLog.LogError("Seat Command, PLayer is null, respawning player: ");
                    // For a GetOut packet pos stays at its default of zero, so a player with no
                    // object is respawned at the origin.
                    RespawnPlayer(player, player.Health, pos, player.PlayerIndex);
                }
                if (actions == SeatAction.GetIn)
                {
                    // Only the local player taking a driver seat switches the car to local
                    // driving.
                    if (player == LocalPlayer && updatedSeat.DriverSeat)
                    {
                        newCar.CarReference.LocalDrive();
                    }
                    player.UpdateDrivingState(updatedSeat.DriverSeat, newCar);
                }
                else if (actions == SeatAction.GetOut)
                {
                    player.UpdateDrivingState(driving: false, null);
                    if(player == LocalPlayer)
                    {
                        // After the local player gets out, the car is given this handler as a
                        // temporary local owner for 5 seconds.
                        newCar.CarReference.AssignLocalTemporaryOwner(this, 5f);
                    }
                }
                NetworkPlayer networkPlayer = player.NetworkPlayerHandler;
                if (networkPlayer != null)
                {
                    networkPlayer.Sit(updatedSeat.SeatReference, actions, pos, rot);
                }
                else
                {
                    LandLog.LogError("Cant find NetworkPlayer that wants to sit!!!");
                }
            }
        }

        public void HandleServerShutDown()
        {
            // Disconnect is called with selfDisconnect false, so DidSelfLeave ends false before
            // the menu scene loads.
            this.Disconnect();
        }

        public void RoundOver(RoundOverCause roundOverCause)
        {
            // The planted bomb is always removed when a round ends. An explosion is spawned only
            // when the bomb caused the end.
            if(this.m_PlantedBomb != null)
            {
                if(roundOverCause == RoundOverCause.BombExploded)
                {
                    GameObject.Instantiate(this.m_BombExplosion, this.m_PlantedBomb.transform.position, Quaternion.identity);
                }
                GameObject.Destroy(this.m_PlantedBomb);
            }
        }

        public void HandleServerRestart(ClientPackage data)
        {
            // The ring is found in the scene and destroyed, but m_SpawnedRing is not cleared here.
            TheRing oldRing = FindObjectOfType<TheRing>();
            if(oldRing != null)
            {
                GameObject.Destroy(oldRing.gameObject);
            }
            LandLog.Log("SERVER RESTART!");
            // Walks backwards, so each dead player moves to the alive list and RemoveAt does not
            // skip entries.
            for (int i = this.m_DeadPlayers.Count - 1; i >= 0; i--)
            {
                this.m_AlivePlayers.Add(this.m_DeadPlayers[i]);
                this.m_DeadPlayers.RemoveAt(i);
            }
            // Every player is respawned at the same fixed position with 100 health, and their kill
            // counts are reset. The local player gets a fresh object through RespawnLocalPlayer.
            foreach(TABGPlayerClient player in m_AlivePlayers)
            {
                if(player == this.LocalPlayer)
                {
                    if(LocalPlayer.PlayerObject != null)
                    {
                        GameObject.Destroy(LocalPlayer.PlayerObject);
                    }
                    RespawnLocalPlayer(100f, new Vector3(212f, 150f, -45f), LocalPlayer.PlayerIndex, 0f);
                }
                else
                {
                    RespawnPlayer(player, 100f, new Vector3(212f, 150f, -45f), player.PlayerIndex);
                }
                player.ResetKills();
            }
            this.m_GameHandler.Restart();
        }

        public void HandleAllWeapons(ClientPackage data)
        {
            // Destroys every tracked pickup, then reads the list and only logs each entry; nothing
            // is spawned from it.
            ClearWeapons();
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    int amount = reader.ReadInt32();
                    for (int i = 0; i < amount; i++)
                    {
                        int networkIndex = reader.ReadInt32();
                        int lootIndex = reader.ReadInt32();
                        float x = reader.ReadSingle();
                        float y = reader.ReadSingle();
                        float z = reader.ReadSingle();
                        LandLog.Log(i + " Loot: " + lootIndex + " : " + new Vector3(x, y, z));
                    }
                }
            }
        }

        private void EnableSpectatorScreen()
        {
            // Only one spectator screen instance is created, however often this is called.
            if (this.m_SpawnedSpectatorScreen)
            {
                return;
            }
            this.m_SpawnedSpectatorScreen = GameObject.Instantiate(this.m_SpectatorScreen, Vector3.zero, Quaternion.identity);
        }

        private void DisableSpectatorScreen()
        {
            if (this.m_SpawnedSpectatorScreen)
            {
                GameObject.Destroy(this.m_SpawnedSpectatorScreen);
            }
        }

        private void ClearWeapons()
        {
            // Destroys each pickup object that still exists, then replaces the list instead of
            // clearing it.
            foreach(NetworkGun gun in m_Weapons)
            {
                if(gun.PickUpGun != null)
                {
                    Destroy(gun.PickUpGun.gameObject);
                }
            }
            this.m_Weapons = new List<NetworkGun>();
        }

        public void HandleAllPlayersAirplaneDrop(ClientPackage data)
        {
            Vector3 pos;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                }
            }

            // Drops every alive player not yet dropped. The local one leaves the plane with its
            // network, skydiving and loot enabled. Remote ones are moved to the shared position
            // and respawned there.
            foreach (TABGPlayerClient player in this.m_AlivePlayers)
            {
                if(player != null && !player.HasDropped)
                {
                    player.Dropped();
                    if(player == this.LocalPlayer)
                    {
                        this.m_SpawnedPlane.ClientDropped();
                        LocalPlayer.NetworkPlayerHandler.OpenNetwork();
                        this.LocalPlayer.PlayerObject.GetComponent<Skydiving>().enabled = true;
                        ActivateAllWeapons();
                    }
                    else
                    {
                        player.UpdatePosition(pos);
                        this.RespawnPlayer(player, 100f, pos, player.PlayerIndex);
                        player.PlayerObject.GetComponent<Skydiving>().enabled = true;
                    }
                }
            }
        }


        public void HandlePlayerAirplaneDrop(ClientPackage data)
        {
            byte playerIndex;
            Vector3 pos, forward;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    playerIndex = reader.ReadByte();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                    forward.x = reader.ReadSingle();
                    forward.y = reader.ReadSingle();
                    forward.z = reader.ReadSingle();
                }
            }
            // A local player missing from the alive list is still handled by matching its index.
            TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
            if(player == null)
            {
                if(playerIndex == LocalPlayer.PlayerIndex)
                {
                    player = LocalPlayer;
                }
            }
            // A second drop packet for the same player is ignored.
            if(player.HasDropped) { return; }
            player.Dropped();
            if (player == this.LocalPlayer)
            {
                this.m_SpawnedPlane.ClientDropped();
                LocalPlayer.NetworkPlayerHandler.OpenNetwork();
                this.LocalPlayer.PlayerObject.GetComponent<Skydiving>().enabled = true;
                ActivateAllWeapons();
            }
            else
            {
                bool sameTeam = player.GroupIndex == LocalPlayer.GroupIndex;
                this.m_SpawnedPlane.RemoteClientDropped(sameTeam);
                // Remote divers farther than 300 units from the local player's hip are only
                // counted on the plane. For example, a jump 250 units away is spawned and launched
                // along forward, and one 400 units away is not.
                if (Vector3.Distance(pos, LocalPlayer.PlayerHip.position) < 300f)
                {
                    this.RespawnPlayer(player, 100f, pos, playerIndex);
                    Skydiving skyDiver = player.PlayerObject.GetComponent<Skydiving>();
                    skyDiver.enabled = true;
                    skyDiver.Launch(forward);
                }
            }
        }

        public void HandleGameStateChange(ClientPackage data)
        {
            // The raw buffer is handed to the game handler, which decodes the state change itself.
            this.m_GameHandler.GameStateChanged(data.Buffer);
        }

        public void HandleRecievedAccountIDs(ClientPackage data)
        {
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Each entry is a player byte, a bool, an unsigned 64-bit id, a byte-length
                    // UTF-16 id, then a length-checked Epic account id.
                    byte amount = reader.ReadByte();
                    for (int i = 0; i < amount; i++)
                    {
                        byte playerIndex = reader.ReadByte();
                        bool isSteam = reader.ReadBoolean();
                        // The 64-bit id is kept as its decimal string.
                        string steamID = reader.ReadUInt64().ToString();
                        byte nameLength = reader.ReadByte();
                        string playfabid = Encoding.Unicode.GetString(reader.ReadBytes(nameLength));

                        int epicLength = ReadLength(reader, sizeof(byte));
                        // The Epic id bytes are wrapped in a Utf8String without further checks.
                        Utf8String epicaccountID = new Utf8String(reader.ReadBytes(epicLength));

                        TABGPlayerClient player = this.FindPlayer(playerIndex);
                        LandLog.Log("Reading Recieved Account Ids: " + playerIndex + " Steam: " + steamID + " Playfab: " + playfabid + " epic: " + epicaccountID);
                        if (player != null)
                        {
                            player.AssignAccountIDs(steamID, playfabid, epicaccountID);
                            // Once the player's equipables load, its Player component is
                            // registered again with GangstaModeHandler. The catchphrase is fetched
                            // separately.
                            PlayFabManager.GetEquipablesForPlayer(player, () => ReassignGangstaModeHandler(player));
                            PlayFabManager.GetCatchphraseForPlayer(player);
                        }
                        else if (LocalPlayer != null && playerIndex == LocalPlayer.PlayerIndex)
                        {
                            LocalPlayer.AssignAccountIDs(steamID, playfabid, epicaccountID);
                            PlayFabManager.GetEquipablesForPlayer(LocalPlayer, () => ReassignGangstaModeHandler(LocalPlayer));
                            PlayFabManager.GetCatchphraseForPlayer(LocalPlayer);
                        }
                    }
                }
            }
        }

        private void ReassignGangstaModeHandler(TABGPlayerClient player)
        {
            if(player.PlayerObject != null)
            {
                // Unregisters then registers the Player, so GangstaModeHandler sees it afresh with
                // its new equipables. Players without an object are skipped.
                Player p = player.PlayerObject.GetComponent<Player>();
                GlobalInstance<GangstaModeHandler>.Instance.UnregisterPlayer(p);
                GlobalInstance<GangstaModeHandler>.Instance.RegisterNewPlayer(p);
            }
        }


        public void HandlePlayerLeave(ClientPackage data)
        {
            byte playerIndex;
            bool destroyPlayer;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Two fields: the leaving player's index and whether its game object should be
                    // destroyed.
                    playerIndex = reader.ReadByte();
                    destroyPlayer = reader.ReadBoolean();
                }
            }
            //Do not delete player any other way than through this function..
            if (this.LocalPlayer == null)
            {
                LandLog.LogError($"Handling player leave before local client is inited! Returning");
                return;
            }
            // Leave packets are ignored before the local player exists and for the local player
            // itself.
            if (playerIndex == this.LocalPlayer.PlayerIndex)
            {
                LandLog.LogError($"Handling Leave For MYSELF??! No");
                return;
            }
            TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
            if (player != null)
            {
                // An alive player is killed on its record and its network handler before being
                // removed.
                player.Kill();
                if (player.NetworkPlayerHandler != null)
                {
                    player.NetworkPlayerHandler.Die();
                }
                this.RemovePlayer(player, destroyPlayer);
            }
            else
            {
                // A player already dead is taken out of the dead list without being killed again.
                player = this.m_DeadPlayers.Find((p) => p.PlayerIndex == playerIndex);
                if (player != null)
                {
                    this.RemovePlayer(player, destroyPlayer);
                }
            }
            if(player != null)
            {
                // Team cleanup runs for alive and dead leavers alike, and does nothing once the
                // game has ended.
                RemovePlayerFromTeam(player);
            }
        }

        public void HandleLootPackGiven(ClientPackage data)
        {
            int uniqueIdentifier, lootType;
            byte amountOfLoot, playerIndex;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the receiving player, a loot count, then for each item an int
                    // network index, an int loot type and a byte quantity. Every item goes to slot
                    // 0.
                    playerIndex = reader.ReadByte();
                    TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
                    amountOfLoot = reader.ReadByte();
                    for (int i = 0; i < amountOfLoot; i++)
                    {
                        uniqueIdentifier = reader.ReadInt32();
                        lootType = reader.ReadInt32();
                        byte quantity = reader.ReadByte();
                        this.HandleWeaponPickupSpawn(player, uniqueIdentifier, lootType, quantity, 0);
                        
                    }
                }
            }
        }

        private void HandleWeaponPickupSpawn(TABGPlayerClient player, int index, int identifier, byte quantity, byte slot)
        {
            // index is the network index and identifier the loot type, in the order
            // HandleLootPackGiven passes them.
            byte playerIndex = player.PlayerIndex;
            NetworkGun gunToAttach = this.FindWeapon(index);
            Pickup wep = null;
            // A tracked pickup is taken out of m_Weapons and reused. An untracked one is
            // instantiated fresh, and any queued stub for it is cancelled, so Update does not
            // spawn a second copy.
            if (gunToAttach == null)
            {
                LandLog.Log("Cant Fin Gun With INdex: " + index + " Temp Spawning...");
                wep = GameObject.Instantiate(m_LootDatabase.GetDataEntry(identifier).prefab).GetComponent<Pickup>();
                m_weaponsToSpawn.Remove(index);
            }
            else
            {
                wep = gunToAttach.PickUpGun;
                this.m_Weapons.Remove(gunToAttach);
            }

            if (playerIndex == LocalPlayer.PlayerIndex)
            {
                player = LocalPlayer;
            }
            // If the receiving player has no object, the pickup is destroyed instead of equipped.
            if (player.PlayerObject != null)
            {
                wep.m_quanitity = quantity;
                player.NetworkPlayerHandler.PickupWeapon(wep, slot);
            }
            else
            {
                GameObject.Destroy(wep.gameObject);
                if (m_Weapons.Contains(gunToAttach))
                {
                    m_Weapons.Remove(gunToAttach);
                }
                LandLog.Log("PLayer is null");
            }
        }

        public void HandleWeaponPickUp(ClientPackage data)
        {
            int uniqueIdentifier, lootType, quantity;
            byte index;
            byte slot;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the player byte, an int network index, an int loot type, an int
                    // quantity and a slot byte.
                    index = reader.ReadByte();
                    uniqueIdentifier = reader.ReadInt32();
                    lootType = reader.ReadInt32();
                    quantity = reader.ReadInt32();
                    slot = reader.ReadByte();
                }
            }
            TABGPlayerClient player = this.FindAlivePlayer(index);
            NetworkGun gunToAttach = this.FindWeapon(uniqueIdentifier);
            Pickup wep = null;
            // Same reuse rule as HandleWeaponPickupSpawn: a tracked pickup moves from the world to
            // the player, and an untracked one is created and its queued stub cancelled.
            if (gunToAttach == null)
            {
                LandLog.Log("Cant Fin Gun With INdex: " + uniqueIdentifier + " Temp Spawning...");
                wep = GameObject.Instantiate(m_LootDatabase.GetDataEntry(lootType).prefab).GetComponent<Pickup>();
                m_weaponsToSpawn.Remove(uniqueIdentifier);
            }
            else
            {
                wep = gunToAttach.PickUpGun;
                this.m_Weapons.Remove(gunToAttach);
            }

            if (index == this.LocalPlayer.PlayerIndex)
            {
                player = LocalPlayer;
            }
            // A pickup for a player who is neither alive nor local is left as it is. A tracked one
            // has already been removed from m_Weapons above.
            if (player == null) { return; }
            if (player.PlayerObject != null)
            {
                wep.m_quanitity = quantity;
                player.NetworkPlayerHandler.PickupWeapon(wep, slot);
            }
            else
            {
                GameObject.Destroy(wep.gameObject);
                if(m_Weapons.Contains(gunToAttach))
                {
                    m_Weapons.Remove(gunToAttach);
                }
                LandLog.Log("PLayer is null");
            }
        }

        public void HandleCarDamageEvent(ClientPackage data)
        {
            byte index;
            int carIndex;
            float newHealth;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: a leading byte, an int car index and the new health. The leading
                    // byte is passed to TakeDamage along with the health.
                    index = reader.ReadByte();
                    carIndex = reader.ReadInt32();
                    newHealth = reader.ReadSingle();
                }
            }
            TABGCarClient carToDamage = m_Cars.Find((c) => c.CarIndex == carIndex);
            if (carToDamage == null)
            {
                LandLog.LogError("Cannot find car with index: " + carIndex);
                return;
            }
            carToDamage.TakeDamage(index, newHealth);
        }

        public void HandlePlayerDamageEvent(ClientPackage data)
        {
            if (!m_Inited) { return; }
            bool isSelfDamage = false;
            byte victimIndex, instigatorIndex;
            float newHealth;
            Vector3 forceDir = Vector3.zero;
            Vector3 force = Vector3.zero;
            byte rigIndex = byte.MaxValue;
            byte forceMode = byte.MaxValue;
            byte bitEncode;
            bool hasForce;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: victim, instigator, health, a flags byte and a 3-byte direction.
                    // Force, rig index and force mode follow only when flag bit 1 is set.
                    victimIndex = reader.ReadByte();
                    instigatorIndex = reader.ReadByte();
                    newHealth = reader.ReadSingle();
                    bitEncode = reader.ReadByte();
                    isSelfDamage = victimIndex == instigatorIndex;
                    forceDir = NetworkOptimizationHelper.ConstructDirection(reader.ReadBytes(3));
                    hasForce = bitEncode.IsBitSet(1);
                    if (hasForce)
                    {
                        force = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        rigIndex = reader.ReadByte();
                        forceMode = reader.ReadByte();
                    }
                }
            }
            // Bit 0 marks a headshot and bit 2 special damage. For example, a flags byte of 0b011
            // is a headshot with force attached.
            bool isHeadshot = bitEncode.IsBitSet(0);
            bool wasSpecialDamage = bitEncode.IsBitSet(2);
            TABGPlayerClient victim = this.FindAlivePlayer(victimIndex);
            if (victim == null)
            {
                // The local player is accepted even when missing from the alive list, but damage
                // to any other non-alive player is dropped.
                if (victimIndex == LocalPlayer.PlayerIndex)
                {
                    victim = LocalPlayer;
                }
                else
                {
                    return;
                }
            }
            NetworkPlayer network = victim.NetworkPlayerHandler;
            victim.UpdateHealth(newHealth);
            // Health is updated even for self-damage, but self-damage skips the hit reaction,
            // force and downed messages.
            if (isSelfDamage) { return; }
            // The downed state is sampled before and after WasDamaged. A message is shown only
            // when the player was not downed before and is downed after.
            bool wasDowned = victim.IsDowned;
            if (network != null)
            {
                network.WasDamaged(forceDir);
                if (hasForce)
                {
                    network.Addforce(rigIndex, force, forceMode);
                }
            }
            if(newHealth <= 0f)
            {
                if (wasDowned) { return; }
                if (victim.IsDowned)
                {
                    if(victimIndex == this.LocalPlayer.PlayerIndex)
                    {
                        TABGPlayerClient instigator = this.FindAlivePlayer(instigatorIndex);
                        if(instigator != null)
                        {
                            if (instigator.PlayerIndex == victimIndex)
                            {
                                this.m_OnKillAction.Invoke($"YOU DOWNED YOURSELF!", -1);
                            }
                            else
                            {
                                this.m_OnKillAction.Invoke($"YOU WERE DOWNED BY {instigator.PlayerName}", -1);
                            }
                        }
                    }
                    else if(instigatorIndex == this.LocalPlayer.PlayerIndex)
                    {
                        this.m_OnKillAction.Invoke($"YOU DOWNED {victim.PlayerName}", -1);
                    }
                }
            }
        }

        public void HandlePlayerHealthChange(ClientPackage data)
        {
            byte playerIndex;
            float newHealth;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    playerIndex = reader.ReadByte();
                    newHealth = reader.ReadSingle();
                }
            }


            TABGPlayerClient player = FindAlivePlayer(playerIndex);
            if (player == null)
            {
                if (playerIndex == LocalPlayer.PlayerIndex)
                {
                    player = LocalPlayer;
                }
                else
                {
                    return;
                }
            }
            // Dead players keep their last health. This method and HandlePlayerHealed differ only
            // in the network callback they raise.
            if (player.IsDead) { return; }
            player.UpdateHealth(newHealth);
            NetworkPlayer network = player.NetworkPlayerHandler;
            if (network != null)
            {
                network.HealthChanged();
            }
        }

        public void HandlePlayerHealed(ClientPackage data)
        {
            byte playerIndex;
            float newHealth;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    playerIndex = reader.ReadByte();
                    newHealth = reader.ReadSingle();
                }
            }


            TABGPlayerClient player = FindAlivePlayer(playerIndex);
            if (player == null)
            {
                if (playerIndex == LocalPlayer.PlayerIndex)
                {
                    player = LocalPlayer;
                }
                else
                {
                    return;
                }
            }
            if (player.IsDead) { return; }
            player.UpdateHealth(newHealth);
            NetworkPlayer network = player.NetworkPlayerHandler;
            if (network != null)
            {
                // WasHealed is called instead of HealthChanged, so a heal can be shown differently
                // from other health changes.
                network.WasHealed();
            }
        }

        public void HandleItemDrop(ClientPackage data)
        {
            int itemNetworkIndex;
            int lootID;
            int quantity;
            Vector3 pos = default;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: an int network index, an int loot type, an int quantity, then three
                    // floats for the position.
                    itemNetworkIndex = reader.ReadInt32();
                    lootID = reader.ReadInt32();
                    quantity = reader.ReadInt32();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                }
            }


            GameObject gameObjectDrop = this.SpawnItem(lootID, itemNetworkIndex, quantity, pos);
            // The drop gets a trajectory with zero forward and up force, using the local player's
            // throwing mask. It is skipped when there is no local Player or the spawn failed.
            if(Player.localPlayer != null && gameObjectDrop != null)
            {
                TrejectoryCalculator calc = gameObjectDrop.AddComponent<TrejectoryCalculator>();
                calc.forwardForce = 0f;
                calc.upForce = 0f;
                calc.mask = Player.localPlayer.m_interactionHandler.m_throwingMask;
            }
        }

        public void HandleChatMessageThrow(ClientPackage data)
        {
            byte throwerIndex;
            Vector3 pos;
            Vector2 rot;
            byte length;
            string text;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the thrower, a position, a two-float rotation, then a byte length
                    // with UTF-16 text.
                    throwerIndex = reader.ReadByte();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                    rot.x = reader.ReadSingle();
                    rot.y = reader.ReadSingle();
                    length = reader.ReadByte();
                    text = Encoding.Unicode.GetString(reader.ReadBytes(length));
                }
            }
            TABGPlayerClient player = this.FindAlivePlayer(throwerIndex);
            if(player == null)
            {
                LandLog.LogError("Cant find thrower: " + throwerIndex);
                return;
            }
            if(player.NetworkPlayerHandler != null)
            {
                // Uses the player's equipped parrot, falling back to the standard parrot key.
                string parrotName = player.GetEquipable(EquipableType.Parrot, PlayfabKeys.STANDARD_PARROT);
                player.NetworkPlayerHandler.ThrowChatMessage(pos, rot, text, parrotName);
            }
        }

        public void HandleItemThrow(ClientPackage data)
        {
            byte index;
            int itemIdentifier, itemNetworkIndex, quantity;
            Vector3 pos, rot;
            bool ignoreThisOne;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the thrower, an int network index, an int loot type, an int
                    // quantity, a position, a rotation and a bool passed to ThrowItem.
                    index = reader.ReadByte();
                    itemNetworkIndex = reader.ReadInt32();
                    itemIdentifier = reader.ReadInt32();
                    quantity = reader.ReadInt32();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                    rot.x = reader.ReadSingle();
                    rot.y = reader.ReadSingle();
                    rot.z = reader.ReadSingle();
                    ignoreThisOne = reader.ReadBoolean();
                }
            }
            TABGPlayerClient thrower = this.FindAlivePlayer(index);
            if (thrower == null)
            {
                LandLog.LogError("Cant find thrower: " + index);
                return;
            }
            if (thrower.NetworkPlayerHandler != null)
            {
                NetworkGun duplicateGun;
                duplicateGun = this.FindWeapon(itemNetworkIndex);
                // Every tracked entry with the same network index is removed and its object
                // destroyed before the thrown item is registered.
                while(duplicateGun != null)
                {
                    LandLog.Log("Duplicate Weapon " + itemNetworkIndex);
                    m_Weapons.Remove(duplicateGun);
                    if (duplicateGun.PickUpGun)
                    {
                        GameObject.Destroy(duplicateGun.PickUpGun.gameObject);
                    }
                    duplicateGun = this.FindWeapon(itemNetworkIndex);
                }

                // The Pickup returned by ThrowItem is tracked under the packet's network index and
                // loot type.
                NetworkGun thrownGun = new NetworkGun(thrower.NetworkPlayerHandler.ThrowItem(itemIdentifier, itemNetworkIndex, quantity, pos, rot, ignoreThisOne), itemNetworkIndex, itemIdentifier);
                this.m_Weapons.Add(thrownGun);
            }
        }

        public void HandlePlayerDeathLoot(ClientPackage data)
        {
            Vector3 lootPos;
            ushort amountOfLoot;
            int identifier;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // A ushort count, one shared position, then for each item an int network
                    // index, an int loot type and an int quantity. Each item gets its own seeded
                    // trajectory.
                    amountOfLoot = reader.ReadUInt16();
                    lootPos.x = reader.ReadSingle();
                    lootPos.y = reader.ReadSingle();
                    lootPos.z = reader.ReadSingle();
                    for (int i = 0; i < amountOfLoot; i++)
                    {
                        int uniqueIdentifier = reader.ReadInt32();
                        identifier = reader.ReadInt32();
                        int quantity = reader.ReadInt32();
                        GameObject wep = this.SpawnWeapon(identifier, uniqueIdentifier, quantity, lootPos);
                        if (Player.localPlayer != null && wep != null)
                        {
                            this.DoTrejectoryForLootItem(wep, uniqueIdentifier);
                        }
                    }
                }
            }
        }

        private void DoTrejectoryForLootItem(GameObject lootItem, int seed)
        {
            TrejectoryCalculator calc = lootItem.AddComponent<TrejectoryCalculator>();
            // Reseeds UnityEngine.Random with the network index, so every client that uses the
            // same index gets the same rotation and a forward force between 0 and 5. The reseed
            // affects all later Random calls too.
            UnityEngine.Random.InitState(seed);
            lootItem.transform.rotation = UnityEngine.Random.rotation;
            calc.forwardForce = UnityEngine.Random.Range(0f, 5f);
            calc.upForce = 0f;
            calc.mask = Player.localPlayer.m_interactionHandler.m_throwingMask;
        }

        public void HandleWeaponSpawn(ClientPackage data)
        {
            int index;
            int identifier;
            Vector3 pos;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the loot type, the network index, then a position. Quantity is fixed
                    // at 1.
                    identifier = reader.ReadInt32();
                    index = reader.ReadInt32();
                    pos.x = reader.ReadSingle();
                    pos.y = reader.ReadSingle();
                    pos.z = reader.ReadSingle();
                }
            }
            this.SpawnWeapon(identifier, index, 1, pos);
        }

        public void HandlePlayerRespawnFromBoss(ClientPackage data)
        {
            byte[] respawnData = data.Buffer;
            // Byte 1 is the old index of the first respawn record. When it is the local player,
            // that record is rewritten before being handled.
            if (respawnData[1] == this.LocalPlayer.PlayerIndex)
            {
                // The first record's position starts at byte 7, after the count byte, two index
                // bytes and the 4-byte health. Bytes 7 to 22 are overwritten with x, y and z from
                // the boss handler and a rotation of 0.
                int positionOffset = 7;
                int floatSize = 4;

                BossFightHandler boss = FindObjectOfType<BossFightHandler>();

                Vector3 playerPosition = boss.GetCurrentPlayerPosition();

                float rotation = 0f;
                float positionX = playerPosition.x;
                float positionY = playerPosition.y;
                float positionZ = playerPosition.z;

                Array.Copy(BitConverter.GetBytes(positionX), 0, data.Buffer, positionOffset, floatSize);
                Array.Copy(BitConverter.GetBytes(positionY), 0, data.Buffer, positionOffset + floatSize, floatSize);
                Array.Copy(BitConverter.GetBytes(positionZ), 0, data.Buffer, positionOffset + floatSize * 2, floatSize);
                Array.Copy(BitConverter.GetBytes(rotation), 0, data.Buffer, positionOffset + floatSize * 3, floatSize);

                boss.DestroyPlayer();
                FindObjectOfType<BossParent>().DisableBoss();
                // respawnData is the same array as data.Buffer, so this assignment keeps the
                // rewritten bytes.
                data.Buffer = respawnData;
                // The respawn is deferred through a coroutine, after the boss player is destroyed
                // and the boss is disabled.
                StartCoroutine(WaitThen(0, new Action(() => HandlePlayerRespawn(data))));
            }
            else
            {
                this.HandlePlayerRespawn(data);
            }

            // Three seconds after any respawn from the boss, the player's skydive is launched.
            // The player is found by the new index in byte 2, which the respawn gave it.
            Action launch = delegate
            {
                GameObject playerObject = this.FindPlayer(respawnData[2]).PlayerObject;
                if (playerObject != null)
                {
                    playerObject.GetComponent<Skydiving>().NetworkLaunch(Vector3.zero);
                }
            };
            StartCoroutine(WaitThen(3f, launch));
        }

        public void HandlePlayerRespawn(ClientPackage data)
        {
            byte respawningPlayers;
            byte index, newIndex;
            float health;
            Vector3 pos;
            float rot;
            byte newCurseIndex;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // A count byte, then 23 bytes per player: old index, new index, health, three
                    // position floats, rotation and a curse byte.
                    respawningPlayers = reader.ReadByte();
                    for (int i = 0; i < respawningPlayers; i++)
                    {
                        index = reader.ReadByte();
                        newIndex = reader.ReadByte();
                        health = reader.ReadSingle();
                        pos.x = reader.ReadSingle();
                        pos.y = reader.ReadSingle();
                        pos.z = reader.ReadSingle();
                        rot = reader.ReadSingle();
                        newCurseIndex = reader.ReadByte();
                        this.RespawnClient(index, newIndex, health, pos, rot);
                        // The curse is applied using the new index, after RespawnClient has
                        // renumbered the player. byte.MaxValue means no curse.
                        HandleAddCurse(newIndex, newCurseIndex);
                    }
                }
            }
            if (this.m_OnPlayersUpdatedAction != null)
            {
                this.m_OnPlayersUpdatedAction.Invoke();
            }
        }

        private void RespawnClient(byte index, byte newIndex, float health, Vector3 pos, float rot)
        {
            LandLog.Log($"Respawning Player: {index} New INdex: {newIndex} Health: {health} Pos: {pos}");
            TABGPlayerClient player;
            // The local player is respawned by RespawnLocalPlayer. Others are looked up among the
            // dead first, then the alive, and respawned with their existing record.
            if (index == LocalPlayer.PlayerIndex)
            {
                player = LocalPlayer;
                this.RespawnLocalPlayer(health, pos, newIndex, rot);
            }
            else
            {
                player = this.FindDeadPlayer(index);
                if (player == null)
                {
                    player = this.FindAlivePlayer(index);
                    if (player == null)
                    {
                        LandLog.LogError("Cant find PLayer with index: " + index + " Cannot respawn...");
                        return;
                    }
                }
                player.Respawn();
                this.RespawnPlayer(player, health, pos, newIndex, rot);
                if(player.GroupIndex == LocalPlayer.GroupIndex)
                {
                    if(this.m_OnTeamMatesUpdatedAction != null)
                    {
                        this.m_OnTeamMatesUpdatedAction.Invoke();
                    }
                }
            }
            // Whichever branch ran, the record ends in the alive list and out of the dead list.
            this.m_DeadPlayers.Remove(player);
            if (!this.m_AlivePlayers.Contains(player))
            {
                this.m_AlivePlayers.Add(player);
            }
        }

        private void RespawnLocalPlayer(float health, Vector3 pos, byte newIndex, float rot)
        {
            LandLog.Log("Respawning Local PLayer!");
            // Spectating ends first, so the camera returns to the local player.
            this.RemoveOldSpectator();
            // Control is released before the object is destroyed. The second check covers a player
            // object that has no network handler.
            if (this.LocalPlayer.NetworkPlayerHandler != null)
            {
                this.LocalPlayer.NetworkPlayerHandler.LoseControl();
                GameObject.Destroy(LocalPlayer.PlayerObject);
            }
            if (this.LocalPlayer.PlayerObject != null)
            {
                GameObject.Destroy(LocalPlayer.PlayerObject);
            }
            // The record is revived, renumbered and given its new health before the new object is
            // bound to it.
            this.LocalPlayer.Respawn();
            this.LocalPlayer.UpdateIndex(newIndex);
            this.LocalPlayer.UpdateHealth(health);

            this.m_SpawnedPlayer = GameObject.Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0f, rot, 0f)));
            m_SpawnedPlayer.name = "(LOCAL)" + newIndex + " : " + ServerConnector.PlayerName;
            this.LocalPlayer.UpdateObject(m_SpawnedPlayer);

            this.LocalPlayer.NetworkPlayerHandler.GetControl(this, true, LocalPlayer);
            // In Deception the local player keeps its colour-indexed deception material across
            // respawns.
            PlayerMaterialSwapper swapper = m_SpawnedPlayer.GetComponent<PlayerMaterialSwapper>();
            if (this.CurrentGameMode == GameMode.Deception)
            {
                swapper.SetMaterial(this.m_MaterialDatabase.GetDeceptionMaterial(LocalPlayer.ColourIndex));
            }
            CharacterGearHandler newGearHandler = m_SpawnedPlayer.GetComponent<CharacterGearHandler>();
            if (newGearHandler == null)
            {
                LandLog.LogError("No GearHandler can be found on player: " + ServerConnector.PlayerName, m_SpawnedPlayer);
                return;
            }
            newGearHandler.RemoveAllGear();
            // Gear is reattached from the record, so it survives the respawn.
            newGearHandler.AttachGear(LocalPlayer.GearData);

            m_SpawnedPlayer.SetActive(true);

            AssignAllStreamers streamers = FindObjectOfType<AssignAllStreamers>();
            // When the scene has streamers, they follow the new object's hip.
            if (streamers)
            {
                streamers.SetStreamerTransform(this.LocalPlayer.PlayerHip);
            }
        }

        private void RespawnPlayer(TABGPlayerClient player, float health, Vector3 pos, byte newIndex, float rot = 0f)
        {
            // Any exception is caught and logged, so a failed respawn does not abort the packet
            // handler that called it.
            try { 
                if(player.PlayerObject != null)
                {
                    GameObject.Destroy(player.PlayerObject);
                }
                // The old object is destroyed and the record renumbered before a new object is
                // created at pos with the given yaw.
                player.UpdateIndex(newIndex);
                player.UpdateHealth(health);

                GameObject newPlayerObject = GameObject.Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0f, rot, 0f)));
                player.UpdateObject(newPlayerObject);

                newPlayerObject.name = player.PlayerName + " : " + player.PlayerIndex;
                player.NetworkPlayerHandler.GetControl(this, false, player);
                // Players outside the local group get the enemy material, or the colour-indexed
                // material in Deception, and are marked not friendly.
                if (player.GroupIndex != LocalPlayer.GroupIndex)
                {
                    PlayerMaterialSwapper swapper = newPlayerObject.GetComponent<PlayerMaterialSwapper>();
                    if (this.CurrentGameMode == GameMode.Deception)
                    {
                        swapper.SetMaterial(this.m_MaterialDatabase.GetDeceptionMaterial(player.ColourIndex));
                    }
                    else
                        swapper.SetMaterial(m_enemyMaterial);

                    newPlayerObject.GetComponent<Player>().isFriendly = false;
                }
                CharacterGearHandler newGearHandler = newPlayerObject.GetComponent<CharacterGearHandler>();
                if (newGearHandler == null)
                {
                    LandLog.LogError("No GearHandler can be found on player: " + player.PlayerName, newPlayerObject);
                    return;
                }
                newGearHandler.RemoveAllGear();
                newGearHandler.AttachGear(player.GearData);
                player.NetworkPlayerHandler.UpdatePlayerState();
                newPlayerObject.SetActive(true);

                // int.MaxValue means no weapon. A known weapon type is instantiated and handed to
                // the new object with a pickup delay argument of 2.
                if (player.WeaponType != int.MaxValue && m_LootDatabase.HasDataEntry(player.WeaponType))
                {
                    GameObject newWeaponObject = GameObject.Instantiate(m_LootDatabase.GetDataEntry(player.WeaponType).prefab);
                    newPlayerObject.GetComponent<InteractionHandler>().NetworkPickUpWIthDelay(2, newWeaponObject.GetComponent<Pickup>());
                }
                m_OnPlayerSpawnedAction?.Invoke(player);


            } catch(Exception e)
            {
                LandLog.LogError("Error while respawning player: " + e);
            }
        }

        public void HandleLootRemovedFromMap(ClientPackage data)
        {
            int lootIndex;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    lootIndex = reader.ReadInt32();
                }
            }
            // int.MaxValue means every tracked pickup is removed. Any other value removes only the
            // matching one, if present.
            if(lootIndex == int.MaxValue)
            {
                for (int i = m_Weapons.Count - 1; i >= 0; i--)
                {
                    NetworkGun gun = m_Weapons[i];
                    if (gun != null)
                    {
                        if (gun.PickUpGun)
                        {
                            GameObject.Destroy(gun.PickUpGun.gameObject);
                        }
                        if (m_Weapons.Contains(gun))
                        {
                            m_Weapons.Remove(gun);
                        }
                    }
                }
                m_Weapons = new List<NetworkGun>();
            }
            else
            {
                NetworkGun gun = this.FindWeapon(lootIndex);
                if (gun != null)
                {
                    if (gun.PickUpGun)
                    {
                        GameObject.Destroy(gun.PickUpGun.gameObject);
                    }
                    if (m_Weapons.Contains(gun))
                    {
                        m_Weapons.Remove(gun);
                    }
                }
            }

        }

        public void HandlePlayerReg(ClientPackage data)
        {
            // Byte 0 is the player index. A missing player is logged and ignored.
            byte playerIndex = data.Buffer[0];
            TABGPlayerClient player = FindAlivePlayer(playerIndex);
            if(player == null)
            {
                LandLog.LogError("Cant find player that is regging health");
                return;
            }
            player.NetworkPlayerHandler.StartRegHealth();
        }

        public void HandlePlayerFire(ClientPackage data)
        {
            if (!m_Inited) { return; }
            byte playerIndex;
            FiringMode mode;
            Vector3 dir = default;
            Quaternion rot = default;
            int syncIndex = int.MaxValue;
            BulletEffectType bulletEffect = BulletEffectType.Nothing;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    playerIndex = reader.ReadByte();
                    mode = (FiringMode)reader.ReadByte();
                    // This int is the ammo-type slot SendPlayerFireUpdate writes. It is skipped
                    // here.
                    reader.ReadInt32();
                    // The FiringMode flags decide which optional parts follow, in this order: a
                    // direction with a packed rotation, then a sync index, then a bullet-effect
                    // byte.
                    if ((mode & FiringMode.ContainsDirection) == FiringMode.ContainsDirection)
                    {
                        dir.x = reader.ReadSingle();
                        dir.y = reader.ReadSingle();
                        dir.z = reader.ReadSingle();
                        byte rotIdentifier = reader.ReadByte();
                        if (rotIdentifier >= 4)
                        {
                            rot = NetworkOptimizationHelper.ConstructQuaternion(rotIdentifier);
                        }
                        else
                        {
                            rot = NetworkOptimizationHelper.ConstructQuaternion(rotIdentifier, reader.ReadBytes(6));
                        }
                    }
                    if((mode & FiringMode.WantsToBeSynced) == FiringMode.WantsToBeSynced)
                    {
                        syncIndex = reader.ReadInt32();
                    }
                    if((mode & FiringMode.UseBulletEffect) == FiringMode.UseBulletEffect)
                    {
                        bulletEffect = (BulletEffectType)reader.ReadByte();
                    }
                }
            }
            TABGPlayerClient player = this.FindAlivePlayer(playerIndex);
            if (player == null)
            {
                return;
            }

            NetworkPlayer handler = player.NetworkPlayerHandler;
            if(handler != null)
            {
                // Without a direction, the wrapper carries only the bullet effect. syncIndex stays
                // int.MaxValue when it was not sent.
                ShootDirectionWrapper wrapper = new ShootDirectionWrapper(bulletEffect);
                if ((mode & FiringMode.ContainsDirection) == FiringMode.ContainsDirection)
                {
                    wrapper = new ShootDirectionWrapper(dir, rot, syncIndex, bulletEffect);
                }

                handler.UpdateFireState(mode, wrapper);
            }
        }

        public void EnquePlayerUpdate(ClientPackage data)
        {
            // Player updates are queued rather than handled at once; Update later feeds them to
            // HandlePlayerUpdate.
            m_UpdateHandlerQueue.Enque(data);
        }

        private void HandlePlayerUpdate(ClientPackage data)
        {
            bool recPos, recRot, recDir, recCarPos, recCarRot, recCarInput;
            PacketContainerFlags flags;

            //Defaults
            recPos = true;
            recRot = true;
            recDir = true;
            recCarPos = true;
            recCarRot = true;
            recCarInput = true;

            float timestamp;
            byte playerAmount;
            byte transmitterIndex;
            Vector3 pos = Vector3.zero;
            bool ads;
            Vector2 rot = Vector2.zero;
            Vector3 dir = Vector3.zero;
            byte state;
            DrivingState driving;
            Vector3 carPos = Vector3.zero;
            Quaternion carRot = Quaternion.identity;
            Vector3 carInput = Vector3.zero;
            CarDrivingState driveState;
            TABGPlayerClient transmitter;

            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {

                    timestamp = reader.ReadSingle();
                    // A packet stamped earlier than the last one read is dropped whole, including
                    // its car section.
                    if(timestamp < this.m_LastTimeStamp)
                    {
                        LandLog.LogError("Old TImestamp, throwingf!");
                        return;
                    }
                    playerAmount = reader.ReadByte();
                    for (int i = 0; i < playerAmount; i++)
                    {
                        transmitterIndex = reader.ReadByte();
                        flags = (PacketContainerFlags)reader.ReadByte();
                        // Each part is read when its flag is set, and all parts are read when
                        // flags equals All. Parts not read keep values from earlier entries in the
                        // same packet.
                        recPos = flags.HasFlag(PacketContainerFlags.PlayerPosition) || flags == PacketContainerFlags.All;
                        recRot = flags.HasFlag(PacketContainerFlags.PlayerRotation) || flags == PacketContainerFlags.All;
                        recDir = flags.HasFlag(PacketContainerFlags.PlayerDirection) || flags == PacketContainerFlags.All;
                        recCarPos = flags.HasFlag(PacketContainerFlags.CarPosition) || flags == PacketContainerFlags.All;
                        recCarRot = flags.HasFlag(PacketContainerFlags.CarRotation) || flags == PacketContainerFlags.All;
                        recCarInput = flags.HasFlag(PacketContainerFlags.CarInput) || flags == PacketContainerFlags.All;
                        driving = (DrivingState)reader.ReadByte();

                        // A driver entry carries the car's position, packed rotation, 3-byte
                        // input, the player's two rotation floats and a drive state byte, each
                        // part gated by its flag.
                        if ((driving & DrivingState.Driving) == DrivingState.Driving)
                        {
                            if (recCarPos)
                            {
                                carPos.x = reader.ReadSingle();
                                carPos.y = reader.ReadSingle();
                                carPos.z = reader.ReadSingle();
                            }
                            if (recCarRot)
                            {
                                byte rotIdentifier = reader.ReadByte();
                                if (rotIdentifier >= 4)
                                {
                                    carRot = NetworkOptimizationHelper.ConstructQuaternion(rotIdentifier);
                                }
                                else
                                {
                                    carRot = NetworkOptimizationHelper.ConstructQuaternion(rotIdentifier, reader.ReadBytes(6));
                                }
                            }
                            if (recCarInput)
                            {
                                carInput = NetworkOptimizationHelper.ConstructDirection(reader.ReadBytes(3));
                            }
                            if (recRot)
                            {
                                rot.x = reader.ReadSingle();
                                rot.y = reader.ReadSingle();
                            }



                            driveState = (CarDrivingState)reader.ReadByte();

                            TABGPlayerClient playerDriving = FindAlivePlayer(transmitterIndex);
                            if (playerDriving != null)
                            {
                                // The local player's own car data is read but not applied.
                                if (playerDriving != LocalPlayer)
                                {
                                    TABGCarClient newCar = playerDriving.CurrentCar;
                                    if (newCar == null)
                                    {
                                        if (playerDriving.GroupIndex != LocalPlayer.GroupIndex)
                                        {
                                            LandLog.LogError("Got CarUpdate but players TABG Car is null, did not seatCommand RUN!??");
                                        }
                                    }
                                    else
                                    {
                                        if (recRot)
                                        {
                                            playerDriving.UpdateRotation(rot);
                                        }
                                        Car newVisCar = newCar.CarReference;
                                        // With no visual car, only the car position is applied to
                                        // the driver's record.
                                        if (newVisCar == null)
                                        {
                                            if (playerDriving.GroupIndex != LocalPlayer.GroupIndex)
                                            {
                                                LandLog.LogError("Got CarUpdate but players car is null!");
                                            }
                                            if (recCarPos)
                                            {
                                                playerDriving.UpdatePosition(carPos);
                                            }
                                        }
                                        else
                                        {
                                            // Parts missing from this packet are filled from the
                                            // values the car last received, so NetworkUpdate
                                            // always gets a complete state.
                                            if (!recCarPos)
                                            {
                                                carPos = newVisCar.recievedPosition;
                                            }
                                            if (!recCarRot)
                                            {
                                                carRot = newVisCar.recievedRotation;
                                            }
                                            if (!recCarInput)
                                            {
                                                carInput = newVisCar.input.inputDirection;
                                            }

                                            newVisCar.NetworkUpdate(carPos, carRot, carInput, driveState);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {

                            if (recPos)
                            {
                                pos.x = reader.ReadSingle();
                                pos.y = reader.ReadSingle();
                                pos.z = reader.ReadSingle();
                            }
                            // Non-Slow entries carry the rotation, an ADS bool, a 3-byte direction
                            // and a movement state byte after the position.
                            if (driving != DrivingState.Slow)
                            {
                                if (recRot)
                                {
                                    rot.x = reader.ReadSingle();
                                    rot.y = reader.ReadSingle();
                                }
                                ads = reader.ReadBoolean();
                                if (recDir)
                                {
                                    dir = NetworkOptimizationHelper.ConstructDirection(reader.ReadBytes(3));
                                }
                                state = reader.ReadByte();
                            }
                            else
                            {
                                // A Slow entry carries only yaw after the position. Pitch is kept
                                // from the record's current rotation, and the entry ends here with
                                // continue.
                                transmitter = this.FindAlivePlayer(transmitterIndex);
                                float yaw = reader.ReadSingle();
                                if (transmitter != null && transmitterIndex != LocalPlayer.PlayerIndex)
                                {
                                    rot = transmitter.PlayerRotation;
                                    rot.y = yaw;
                                    if (recPos)
                                    {
                                        transmitter.UpdatePosition(pos);
                                    }
                                    transmitter.UpdateRotation(rot);
                                }
                                continue;
                            }
                            transmitter = this.FindAlivePlayer(transmitterIndex);
                            if (transmitter != null)
                            {
                                if (transmitterIndex != LocalPlayer.PlayerIndex)
                                {
                                    if (transmitter.PlayerObject == null)
                                    {
                                        // A player with no object is respawned just below the
                                        // received position, by a fixed downward offset, before
                                        // the update applies.
                                        RespawnPlayer(transmitter, transmitter.Health, pos + Vector3.up * -0.9387f, transmitter.PlayerIndex);
                                    }
                                    if ((driving & DrivingState.None) == DrivingState.None)
                                    {
                                        if (recPos)
                                        {
                                            transmitter.UpdatePosition(pos);
                                        }
                                        if (recDir)
                                        {
                                            transmitter.UpdateMovementDirection(dir);
                                        }
                                        transmitter.UpdateMovementType(state);
                                    }
                                    if (recRot)
                                    {
                                        transmitter.UpdateRotation(rot);
                                    }
                                    transmitter.ChangeAimDownSightState(ads);
                                    NetworkPlayer nHandler = transmitter.NetworkPlayerHandler;
                                    if(nHandler != null)
                                    {
                                        // Bit 7 of the movement state byte triggers a network
                                        // jump.
                                        if (state.IsBitSet(7))
                                        {
                                            nHandler.NetworkJump();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The timestamp is recorded only after every player entry has been read.
                    this.m_LastTimeStamp = timestamp;
                    // Temporary car updates follow: an int car index, a position and a packed
                    // rotation, applied with zero input and CarDrivingState.None.
                    byte amountOfMovingCars = reader.ReadByte();
                    for (int i = 0; i < amountOfMovingCars; i++)
                    {
                        int carIndex = reader.ReadInt32();
                        Vector3 tempCarPos;
                        Quaternion tempCarRot;
                        tempCarPos.x = reader.ReadSingle();
                        tempCarPos.y = reader.ReadSingle();
                        tempCarPos.z = reader.ReadSingle();
                        byte rotBytes = reader.ReadByte();
                        if (rotBytes >= 4)
                        {
                            tempCarRot = NetworkOptimizationHelper.ConstructQuaternion(rotBytes);
                        }
                        else
                        {
                            tempCarRot = NetworkOptimizationHelper.ConstructQuaternion(rotBytes, reader.ReadBytes(6));
                        }
                        LandLog.Log("Desync debug: recieving temporary car update: " + carIndex);

                        // Each car record is looked up by index and its visual car updated. A
                        // record without a visual car is logged and skipped.
                        Car carToUpdate = this.m_Cars.Find((c) => c.CarIndex == carIndex).CarReference;
                        if(carToUpdate == null)
                        {
                            LandLog.LogError("Recieving temporary car update but cannot find car: " + carIndex);
                            continue;
                        }
                        carToUpdate.NetworkUpdate(tempCarPos, tempCarRot, Vector3.zero, CarDrivingState.None);
                    }
                }
            }
        }

        public void HandleChunkEntry(ClientPackage data)
        {
            byte commandedPlayer;
            byte amountOfPlayers;
            ushort amountOfPickUps;
            ushort amountOfCars;
            float health;
            bool skydiving;
            int weaponIndex;
            int[] gearData;
            TABGPlayerState playerState;

            TABGPlayerClient player;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    commandedPlayer = reader.ReadByte();
                    // Chunk entry data for another player is ignored whole.
                    if (this.LocalPlayer.PlayerIndex != commandedPlayer)
                    {
                        return;
                    }
                    // Layout: a player count, a ushort loot count and a ushort car count, then the
                    // players, the loot and the cars in that order.
                    amountOfPlayers = reader.ReadByte();
                    amountOfPickUps = reader.ReadUInt16();
                    amountOfCars = reader.ReadUInt16();
                    LandLog.Log("HANDLE CHUNK ENTRY: Receiving loot count: " + amountOfPickUps + " : " + Time.frameCount);
                    for (int i = 0; i < amountOfPlayers; i++)
                    {
                        byte playerIndex = reader.ReadByte();
                        playerState = (TABGPlayerState)reader.ReadByte();
                        weaponIndex = reader.ReadInt32();
                        health = reader.ReadSingle();
                        bool downed = reader.ReadBoolean();
                        skydiving = reader.ReadBoolean();
                        // Gear uses a length-checked int count. Equipment and attachments each use
                        // a byte count of shorts.
                        gearData = new int[ReadLength(reader, sizeof(int))];
                        for (int j = 0; j < gearData.Length; j++)
                        {
                            gearData[j] = reader.ReadInt32();
                        }
                        int equipmentAmount = reader.ReadByte();
                        short[] equipment = new short[equipmentAmount];
                        for (int b = 0; b < equipmentAmount; b++)
                        {
                            equipment[b] = -1;
                        }
                        for (int b = 0; b < equipmentAmount; b++)
                        {
                            equipment[b] = reader.ReadInt16();
                        }
                        byte amountOfAttachments = reader.ReadByte();
                        short[] attachments = new short[amountOfAttachments];
                        for (int a = 0; a < amountOfAttachments; a++)
                        {
                            attachments[a] = -1;
                        }
                        for (int a = 0; a < amountOfAttachments; a++)
                        {
                            attachments[a] = reader.ReadInt16();
                        }
                        // The local player's own entry is fully read before being skipped, so the
                        // following entries stay aligned.
                        if (playerIndex == LocalPlayer.PlayerIndex)
                        {
                            LandLog.LogError("ChunkEntry, gets myself!?");
                            continue;
                        }
                        player = this.FindAlivePlayer(playerIndex);
                        if (player != null)
                        {
                            player.ChangeWeaponType(weaponIndex);
                            player.AssignGearData(gearData);
                            player.UpdateHealth(health);
                            if (player.PlayerObject == null)
                            {
                                // A player with no object is respawned at its last known position
                                // before its state is set.
                                RespawnPlayer(player, health, player.PlayerPosition, playerIndex);
                            }
                            player.UpdatePlayerState(playerState);
                            bool sky = skydiving;
                            TABGPlayerClient temp = player;
                            // Weapons and the skydive effect are applied two frames later. The
                            // handler is checked again then, because it may be null by that time.
                            StartCoroutine(WaitFramesThen(2, new Action(delegate
                            {
                                if (temp.NetworkPlayerHandler == null)
                                {
                                    return;
                                }

                                // Six equipment values are needed: five weapon slots and the slot
                                // flag at index 5. The throwable argument is passed as -1.
                                if (equipment.Length > 5)
                                {
                                    temp.NetworkPlayerHandler.ChangeWeapons(equipment[0], equipment[1], equipment[2], equipment[3], equipment[4], -1, (byte)equipment[5], attachments);
                                }
                                if (sky)
                                {
                                    temp.NetworkPlayerHandler.AddEffect(WeaponEffect.Skydiving, 0f, Vector3.zero);
                                }
                            })));
                            // A downed player briefly gets zero health so WasDamaged plays the
                            // downed reaction, then the real health is put back.
                            if (downed)
                            {
                                player.UpdateHealth(0f);
                                player.NetworkPlayerHandler.WasDamaged(default);
                                player.UpdateHealth(health);
                            }
                            player.UpdateDrivingState(false, null);

                        }
                    }
                    LandLog.Log("CHUNK ENTRY COMMAND: Finished Receiving Players " + amountOfPlayers + " : " + Time.frameCount);
                    for (int i = 0; i < amountOfPickUps; i++)
                    {
                        int uniqueIdentifier = reader.ReadInt32();
                        int identifier = reader.ReadInt32();
                        int quantity = reader.ReadInt32();
                        Vector3 lootPos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        // Loot is only queued, keyed by network index, and a stub already queued
                        // is left untouched. Update spawns the stubs one per frame.
                        if (!m_weaponsToSpawn.ContainsKey(uniqueIdentifier))
                        {
                            m_weaponsToSpawn.Add(uniqueIdentifier, new WeaponStub()
                            {
                                Index = uniqueIdentifier,
                                UniqueIdentifier = identifier,
                                Quantity = quantity,
                                SpawnPosition = lootPos,
                            });
                        }
                    }
                    LandLog.Log("CHUNK ENTRY COMMAND: Finished Receiving Loot " + amountOfPickUps + " : " + Time.frameCount);
                    for (int i = 0; i < amountOfCars; i++)
                    {
                        int carIndex = reader.ReadInt32();
                        float carHealth = reader.ReadSingle();
                        Vector3 carPos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        Quaternion rot;
                        byte rotID = reader.ReadByte();
                        if (rotID >= 4)
                        {
                            rot = NetworkOptimizationHelper.ConstructQuaternion(rotID);
                        }
                        else
                        {
                            rot = NetworkOptimizationHelper.ConstructQuaternion(rotID, reader.ReadBytes(6));
                        }
                        // Each car carries an int index, float health, a position and a packed
                        // rotation, then one seat byte per seat of the record.
                        TABGCarClient newCar = RespawnVisualCar(carIndex, carPos, rot, carHealth);
                        bool seatedMeInside = false;
                        for (int j = 0, seats = newCar.NumberOfSeats; j < seats; j++)
                        {
                            byte seatedPlayerIndex = reader.ReadByte();
                            // A seat byte of byte.MaxValue means the seat is empty.
                            if (seatedPlayerIndex == byte.MaxValue) { continue; }
                            if (seatedPlayerIndex == LocalPlayer.PlayerIndex)
                            {
                                if (LocalPlayer.CurrentCar.CarIndex == carIndex)
                                {
                                    if (LocalPlayer.IsDriving)
                                    { //Car should not be driven until chunk entry is finished
                                        seatedMeInside = true;
                                    }
                                }
                                continue;
                            }
                            TABGPlayerClient playerInside = FindAlivePlayer(seatedPlayerIndex);
                            if (playerInside == null)
                            {
                                LandLog.LogError("Cant find player inside car: " + newCar.CarIndex);
                                continue;
                            }
                            if (playerInside.PlayerObject == null)
                            {
                                // A seated player without an object is respawned at the car's
                                // mainRig before being seated.
                                RespawnPlayer(playerInside, playerInside.Health, newCar.CarReference.mainRig.position, playerInside.PlayerIndex);
                            }
                            TABGClientSeat seat = newCar.GetSeat(j);
                            if (seat.DriverSeat)
                            {
                                seatedMeInside = true;
                            }
                            playerInside.UpdateDrivingState(driving: seat.DriverSeat, newCar);
                            Seat s = seat.SeatReference;
                            playerInside.NetworkPlayerHandler.Sit(s, SeatAction.GetIn, newCar.CarReference.mainRig.position, newCar.CarReference.mainRig.rotation);
                        }
                        // A car with neither a remote driver nor the local player driving it is
                        // frozen.
                        if (!seatedMeInside)
                        {
                            newCar.CarReference.Freeze();
                        }
                    }
                    LandLog.Log("CHUNK ENTRY COMMAND: Finished Receiving Cars " + amountOfCars + " : " + Time.frameCount);
                }
            }
            LandLog.Log("CHUNK ENTRY COMMAND: FINISHED! : " + Time.frameCount);
        }

        public void HandlePlayerLootRecieved(ClientPackage data)
        {
            ushort length;
            int itemIdentifier, itemAmount;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // A ushort count, then for each item an int loot type and an int quantity.
                    // Each item is created and picked up into slot 0 of the local player.
                    length = reader.ReadUInt16();
                    for (int i = 0; i < length; i++)
                    {
                        itemIdentifier = reader.ReadInt32();
                        itemAmount = reader.ReadInt32();
                        Pickup pickup = GameObject.Instantiate(m_LootDatabase.GetDataEntry(itemIdentifier).prefab).GetComponent<Pickup>();
                        pickup.m_quanitity = itemAmount;
                        LocalPlayer.NetworkPlayerHandler.PickupWeapon(pickup, 0);
                    }
                    // A trailing int ends the packet and is read but not used.
                    reader.ReadInt32();
                }
            }
        }

        public void HandleChatMessageRecieved(ClientPackage data)
        {
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the speaker byte, a byte length, then UTF-16 text, as
                    // SendChatMessage writes it.
                    byte saidPhrasePlayerIndex = reader.ReadByte();
                    byte length = reader.ReadByte();
                    string message = Encoding.Unicode.GetString(reader.ReadBytes(length));
                    TABGPlayerClient player = this.FindAlivePlayer(saidPhrasePlayerIndex);
                    if(player == null)
                    {
                        LandLog.LogError("Player: " + saidPhrasePlayerIndex + " Is trying to chat but is null");
                        return;
                    }
                    NetworkPlayer handler = player.NetworkPlayerHandler;
                    if(handler != null)
                    {
                        // Messages show over the speaker and reach UI listeners only when the
                        // speaker has a network handler.
                        handler.ShowChatMessage(message);
                        this.m_OnChatMessageRecieved?.Invoke(player, message);
                    }
                }
            }
        }

        public void HandleReviveState(ClientPackage data)
        {
            if (!m_Inited) { return; }
            byte[] buffer = data.Buffer;
            // Byte 0 is the revive state, byte 1 the downed player, byte 2 the reviving friend,
            // and for Start byte 3 the revive time.
            ReviveState state = (ReviveState)buffer[0];
            byte playerIndex = buffer[1];
            byte friendIndex = buffer[2];
            TABGPlayerClient player = this.FindAlivePlayer(playerIndex);

            switch (state)
            {
                case ReviveState.Start:
                    byte reviveTime = buffer[3];
                    // At Start the local reviver, the local downed player or a remote downed
                    // player gets the matching callback.
                    if(friendIndex == LocalPlayer.PlayerIndex)
                    {
                        LocalPlayer.NetworkPlayerHandler.StartReviving(player, reviveTime);
                    }
                    else if(playerIndex == LocalPlayer.PlayerIndex)
                    {
                        LocalPlayer.NetworkPlayerHandler.StartBeingRevived(reviveTime);
                    }
                    else
                    {
                        if(player == null)
                        {
                            LandLog.LogError("Cant find revived player!");
                            return;
                        }
                        player.NetworkPlayerHandler.StartBeingRevived(reviveTime);
                    }
                    break;
                case ReviveState.Stop:
                    // At Stop only a remote reviver's stop is shown on the downed player.
                    if(friendIndex != LocalPlayer.PlayerIndex)
                    {
                        player.NetworkPlayerHandler.StopBeingRevived();
                    }
                    break;
                case ReviveState.Finished:
                    // At Finished the record is revived first. The local reviver is told it
                    // finished; otherwise the downed player's handler plays being revived.
                    player.Revive();
                    if (friendIndex == LocalPlayer.PlayerIndex)
                    {
                        LocalPlayer.NetworkPlayerHandler.FinishedReviving(player);
                    }
                    else
                    {
                        player.NetworkPlayerHandler.GetRevived();
                    }
                    break;
            }
        }

        public void HandlePlayerEnteredChunk(ClientPackage data)
        {
            if (!m_Inited) { return; }

            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    byte index = reader.ReadByte();
                    // The local player's own chunk entry is ignored.
                    if (index == LocalPlayer.PlayerIndex) { return; }
                    TABGPlayerState playerState = (TABGPlayerState)reader.ReadByte();
                    int weaponIndex = reader.ReadInt32();
                    float health = reader.ReadSingle();
                    bool downed = reader.ReadBoolean();
                    bool sky = reader.ReadBoolean();
                    int[] gearData = new int[ReadLength(reader, sizeof(int))];
                    for (int i = 0; i < gearData.Length; i++)
                    {
                        gearData[i] = reader.ReadInt32();
                    }
                    int eqAmount = reader.ReadByte();
                    short[] equipment = new short[eqAmount];
                    for (int i = 0; i < equipment.Length; i++)
                    {
                        equipment[i] = reader.ReadInt16();
                    }
                    byte amountOfAttachments = reader.ReadByte();
                    short[] attachments = new short[amountOfAttachments];
                    for (int i = 0; i < amountOfAttachments; i++)
                    {
                        attachments[i] = reader.ReadInt16();
                    }

                    // Three blessing ints follow the attachments and are applied through
                    // HandleAddBlessing before the player lookup.
                    int red = reader.ReadInt32();
                    int blue = reader.ReadInt32();
                    int yellow = reader.ReadInt32();
                    this.HandleAddBlessing(index, red, blue, yellow);
                    TABGPlayerClient player = this.FindAlivePlayer(index);
                    if (player == null)
                    {
                        return;
                    }
                    player.ChangeWeaponType(weaponIndex);
                    player.AssignGearData(gearData);
                    player.UpdateHealth(health);
                    if (player.PlayerObject == null)
                    {
                        RespawnPlayer(player, health, player.PlayerPosition, index);
                    }
                    player.UpdatePlayerState(playerState);
                    TABGPlayerClient temp = player;
                    StartCoroutine(WaitFramesThen(2, new Action(delegate
                    {
                        if (temp.NetworkPlayerHandler == null)
                        {
                            return;
                        }

                        if (equipment.Length > 5)
                        {
                            temp.NetworkPlayerHandler.ChangeWeapons(equipment[0], equipment[1], equipment[2], equipment[3], equipment[4], -1, (byte)equipment[5], attachments);
                        }
                        if (sky)
                        {
                            player.NetworkPlayerHandler.AddEffect(WeaponEffect.Skydiving, 0f, Vector3.zero);
                        }
                    })));
                    // A downed player is put into the downed state on its record, then its health
                    // is restored to the received value.
                    if (downed)
                    {
                        player.Down();
                        player.UpdateHealth(health);
                    }
                    // A driving player's entry then carries an int car index and one seat byte per
                    // seat of that car's record.
                    DrivingState driving = (DrivingState)reader.ReadByte();
                    if ((driving & DrivingState.Driving) == DrivingState.Driving)
                    {
                        int carIndex = reader.ReadInt32();

                        TABGCarClient car = m_Cars.Find((c) => c.CarIndex == carIndex);
                        if(car == null)
                        {
                            LandLog.LogError("Cannot find car with index: " + carIndex);
                            return;
                        }

                        // The car's visual object is spawned if needed, or only has its seats
                        // re-bound if it already exists.
                        this.RespawnVisualCar(car);
                        for (int i = 0, seats = car.NumberOfSeats; i < seats; i++)
                        {
                            byte seatedPlayerIndex = reader.ReadByte();
                            if (seatedPlayerIndex == byte.MaxValue) { continue; }
                            if (seatedPlayerIndex == LocalPlayer.PlayerIndex)
                            {
                                continue;
                            }

                            TABGPlayerClient playerInside = FindAlivePlayer(seatedPlayerIndex);
                            if (playerInside == null)
                            {
                                LandLog.LogError("Cant find player in seat: With index: " + seatedPlayerIndex);
                                // A missing seated player ends the whole handler, so later seats
                                // in this packet are not processed.
                                return;
                            }
                            if (playerInside.PlayerObject == null)
                            {
                                // A seated player without an object is respawned at the origin
                                // with 100 health before being seated.
                                RespawnPlayer(playerInside, 100f, Vector3.zero, playerInside.PlayerIndex);
                            }
                            TABGClientSeat seat = car.GetSeat(i);
                            playerInside.UpdateDrivingState(driving: seat.DriverSeat, car);
                            Seat s = seat.SeatReference;
                            playerInside.NetworkPlayerHandler.Sit(s, SeatAction.GetIn, car.CarReference.mainRig.position, car.CarReference.mainRig.rotation);

                        }
                    }
                    else if ((driving & DrivingState.None) == 0)
                    {
                        player.UpdateDrivingState(false, null);
                    }
                }
            }
        }

        public void HandlePlayerLeftChunk(ClientPackage data)
        {
            byte[] buffer = data.Buffer;
            byte playerWhoLeftChunk = buffer[0];
            byte amountOfIndicies = buffer[1];
            // Byte 0 is the player who left, byte 1 the number of recipients, and the rest their
            // indices. For example, {9, 2, 4, 7} with local index 7 removes player 9's car and
            // body here.
            for (int i = 2; i < amountOfIndicies+2 && i < buffer.Length; i++)
            {
                // The loop is bounded by the buffer length as well as the count, so a short buffer
                // cannot be over-read.
                if (buffer[i] == LocalPlayer.PlayerIndex)
                {
                    TABGPlayerClient player = FindAlivePlayer(playerWhoLeftChunk);
                    if (player == null) { break; }
                    if (player == LocalPlayer)
                    {
                        LandLog.LogError("REMOVING MYSELF!??");
                        break;
                    }
                    if (player.CurrentCar != null && player.CurrentCar.CarReference != null)
                    {
                        GameObject.Destroy(player.CurrentCar.CarReference.gameObject);
                    }
                    if (player.PlayerObject != null)
                    {
                        GameObject.Destroy(player.PlayerObject);
                        break;
                    }
                    break;
                }
            }
        }

        public void HandleGameInfoUpdate(ClientPackage data)
        {
            using (MemoryStream memStream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    // Reads the mode byte and, for Brawl, one more byte. Neither value is stored.
                    GameMode mode = (GameMode)reader.ReadByte();
                    switch (mode)
                    {
                        case GameMode.BattleRoyale:
                            break;
                        case GameMode.Brawl:
                            reader.ReadByte();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void HandleChunkExit(ClientPackage data)
        {
            byte commandedPlayer;
            byte amountOfPlayers;
            ushort amountOfLoots;
            ushort amountOfCars;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    commandedPlayer = reader.ReadByte();
                    // Chunk exit data for another player is ignored whole.
                    if (this.LocalPlayer.PlayerIndex != commandedPlayer)
                    {
                        return;
                    }
                    amountOfPlayers = reader.ReadByte();
                    amountOfLoots = reader.ReadUInt16();
                    amountOfCars = reader.ReadUInt16();
                    LandLog.Log("Receiving ChunkExitCommand: Removing: " + amountOfLoots + " Loot: " + Time.frameCount);
                    for (int i = 0; i < amountOfPlayers; i++)
                    {
                        byte index = reader.ReadByte();
                        if (this.LocalPlayer.PlayerIndex == index)
                        {
                            LandLog.LogError("Chunk Exit, Wants to remove myself!?");
                            continue;
                        }
                        TABGPlayerClient playerToRemove = this.FindAlivePlayer(index);
                        if (playerToRemove != null)
                        {
                            // Only visual objects are destroyed. The player and car records stay
                            // in their lists for later chunk entries.
                            if (playerToRemove.CurrentCar != null && playerToRemove.CurrentCar.CarReference)
                            {
                                GameObject.Destroy(playerToRemove.CurrentCar.CarReference.gameObject);
                            }
                            if (playerToRemove.PlayerObject != null)
                            {
                                GameObject.Destroy(playerToRemove.PlayerObject);
                            }
                        }
                    }
                    LandLog.Log("ChunkExitCommand: Handled Players: " + amountOfPlayers + " : " + Time.frameCount);
                    for (int i = 0; i < amountOfLoots; i++)
                    {
                        // Each loot entry is an int network index. A tracked pickup is removed and
                        // its object destroyed.
                        int index = reader.ReadInt32();
                        NetworkGun gun = this.FindWeapon(index);
                        if (gun != null)
                        {
                            this.m_Weapons.Remove(gun);
                            if (gun.PickUpGun != null)
                            {
                                GameObject.Destroy(gun.PickUpGun.gameObject);
                            }
                            else
                            {
                                // A tracked entry without an object may still have a queued stub,
                                // which is cancelled.
                                m_weaponsToSpawn.Remove(index);
                            }
                        }
                        else if (m_weaponsToSpawn.ContainsKey(index))
                        {
                            m_weaponsToSpawn.Remove(index);
                        }
                    }
                    LandLog.Log("ChunkExitCommand: Handled Loot: " + amountOfLoots + " : " + Time.frameCount);
                    for (int i = 0; i < amountOfCars; i++)
                    {
                        // Each car entry is an int index. Its visual car is destroyed and its
                        // record kept.
                        int carIndex = reader.ReadInt32();
                        TABGCarClient car = this.m_Cars.Find((g) => g.CarIndex == carIndex);
                        if (car != null)
                        {
                            if (car.CarReference)
                            {
                                GameObject.Destroy(car.CarReference.gameObject);
                            }
                        }
                    }
                    LandLog.Log("ChunkExitCommand: Handled Cars: " + amountOfCars + " : " + Time.frameCount);
                }
            }
            LandLog.Log("ChunkExitCommand: Finished! : " + Time.frameCount);
        }

        public void HandlePlayerChangedWeapon(ClientPackage data)
        {
            if (!m_Inited) { return; }
            byte index, slotFlag;
            short w1, w2, w3, w4, w5, w6;
            byte allAttachmentsAmount;
            short[] allAttachments;
            using (MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: index, slot flag, five weapon shorts, a byte count of attachment
                    // shorts, then the throwable short last, as ClientChangedWeapon writes it.
                    index = reader.ReadByte();
                    slotFlag = reader.ReadByte();
                    w1 = reader.ReadInt16();
                    w2 = reader.ReadInt16();
                    w3 = reader.ReadInt16();
                    w4 = reader.ReadInt16();
                    w5 = reader.ReadInt16();
                    allAttachmentsAmount = reader.ReadByte();
                    allAttachments = new short[allAttachmentsAmount];
                    for (int i = 0; i < allAttachmentsAmount; i++)
                    {
                        allAttachments[i] = reader.ReadInt16();
                    }
                    w6 = reader.ReadInt16();
                }
            }
            // The local player's own weapon change is ignored.
            if (index == this.LocalPlayer.PlayerIndex) { return; }
            TABGPlayerClient player = this.FindAlivePlayer(index);
            if(player == null)
            {
                LandLog.LogError("Cant find player changing weapon: " + index);
                return;
            }
            NetworkPlayer network = player.NetworkPlayerHandler;
            if(network != null)
            {
                // The throwable read last is passed as the sixth weapon.
                network.ChangeWeapons(w1, w2, w3, w4, w5, w6, slotFlag, allAttachments);
            }
        }

        public void HandlePlayerJoin(ClientPackage data)
        {
            byte index;
            byte groupIndex;
            int nameLength;
            int[] gearData;
            string name;
            float health;
            Vector3 pos;
            float rot;
            bool isDead, isDowned, hasCar;
            bool dev;
            bool sky;
            int colour = -1;
            int midGameCarIndex = -1;
            int midGameSeatIndex = -1;
            using (MemoryStream memStream = new MemoryStream(data.Buffer))
            {
                using (BinaryReader reader = new BinaryReader(memStream))
                {
                    index = reader.ReadByte();
                    groupIndex = reader.ReadByte();
                    // Names in join packets are UTF-8 with a length-checked int length. Other text
                    // in this class uses UTF-16.
                    nameLength = ReadLength(reader, sizeof(byte));
                    name = Encoding.UTF8.GetString(reader.ReadBytes(nameLength));
                    // A packet for the index this client requested is the local join. It builds
                    // the whole match and returns; any other index is a remote player joining.
                    if (index == ServerConnector.Instance.GetPlayerIndex())
                    {
                        // A repeated local join is refused once the match is built.
                        if (this.m_Inited)
                        {
                            LandLog.LogError("Already inited!");
                            return;
                        }
                        dev = reader.ReadBoolean();
                        pos.x = reader.ReadSingle();
                        pos.y = reader.ReadSingle();
                        pos.z = reader.ReadSingle();
                        rot = reader.ReadSingle();
                        isDead = reader.ReadBoolean();
                        isDowned = reader.ReadBoolean();
                        health = reader.ReadSingle();
                        hasCar = reader.ReadBoolean();
                        // The car and seat indices arrive only when the local player is in a car.
                        // They are used after the world is built.
                        if (hasCar)
                        {
                            midGameCarIndex = reader.ReadInt32();
                            midGameSeatIndex = reader.ReadInt32();
                        }
                        // The colour int is present only in Deception.
                        if (this.CurrentGameMode == GameMode.Deception)
                        {
                            colour = reader.ReadInt32();
                        }
                        LandLog.Log("Init Request OK: New index: " + index + "Spawn: " + pos);
                        this.SpawnLocalPlayer(index, groupIndex, pos, rot, dev, colour);
                        // The local Player is locked right after spawning.
                        Player.localPlayer.LockPlayer();
                        NetworkPlayer network = this.LocalPlayer.NetworkPlayerHandler;
                        // A player already dead on joining is killed on its record, and its object
                        // is destroyed.
                        if (isDead)
                        {
                            LandLog.LogError("Is Dead when joining, destroying player");
                            this.LocalPlayer.Kill();
                            if(network != null)
                            {
                                Destroy(this.LocalPlayer.PlayerObject);
                            }
                        }
                        else if (isDowned)
                        {
                            // A downed player gets zero health two frames later so WasDamaged
                            // plays the downed reaction, then the real health is put back.
                            Action playDownedReaction = delegate
                            {
                                this.LocalPlayer.UpdateHealth(0f);
                                this.LocalPlayer.NetworkPlayerHandler.WasDamaged(default);
                                this.LocalPlayer.UpdateHealth(health);
                            };
                            this.StartCoroutine(WaitFramesThen(2, playDownedReaction));
                        }
                        this.LocalPlayer.UpdateHealth(health);
                        if (network != null)
                        {
                            network.HealthChanged();
                        }
                        // The roster: index, group, UTF-8 name, weapon loot id, gear ints, a bool
                        // and a colour int per player. The local player's own entry is read and
                        // skipped.
                        int amountOfPlayers = reader.ReadByte();
                        int nameDataLength;
                        string playerName;
                        byte playerIndex;
                        byte playerGroupIndex;
                        int lootID;
                        for (int i = 0; i < amountOfPlayers; i++)
                        {
                            playerIndex = reader.ReadByte();
                            playerGroupIndex = reader.ReadByte();
                            nameDataLength = ReadLength(reader, sizeof(byte));
                            playerName = Encoding.UTF8.GetString(reader.ReadBytes(nameDataLength));
                            lootID = reader.ReadInt32();
                            gearData = new int[ReadLength(reader, sizeof(int))];
                            for (int j = 0; j < gearData.Length; j++)
                            {
                                gearData[j] = -1;
                            }
                            for (int j = 0; j < gearData.Length; j++)
                            {
                                gearData[j] = reader.ReadInt32();
                            }
                            sky = reader.ReadBoolean();
                            int colourIndex = reader.ReadInt32();
                            if (playerIndex != LocalPlayer.PlayerIndex)
                            {
                                this.SpawnRemotePlayer(playerName, playerIndex, playerGroupIndex, gearData, sky, colourIndex, lootID);
                            }
                        }
                        // Team slots are assigned once the whole roster is added.
                        this.AssignPlayersTeamIndex();
                        // Loot already in the world is only queued, with an int network index,
                        // loot type and quantity plus a position each. Update spawns it one item
                        // per frame.
                        int amountOfWeapons = reader.ReadInt32();
                        for (int i = 0; i < amountOfWeapons; i++)
                        {
                            int networkIndex = reader.ReadInt32();
                            int lootType = reader.ReadInt32();
                            int quantity = reader.ReadInt32();
                            Vector3 spawnPosition;
                            spawnPosition.x = reader.ReadSingle();
                            spawnPosition.y = reader.ReadSingle();
                            spawnPosition.z = reader.ReadSingle();
                            if (!m_weaponsToSpawn.ContainsKey(networkIndex))
                            {
                                m_weaponsToSpawn.Add(networkIndex, new WeaponStub()
                                {
                                    Index = networkIndex,
                                    UniqueIdentifier = lootType,
                                    Quantity = quantity,
                                    SpawnPosition = spawnPosition
                                });
                            }
                        }
                        // Each car is read as an int index, an int type, a seat count with an int
                        // network index per seat, then a byte count of parts.
                        int numberOfCars = reader.ReadInt32();
                        for (int i = 0; i < numberOfCars; i++)
                        {
                            int carIndex = reader.ReadInt32();
                            int carTypeIdentifier = reader.ReadInt32();
                            Car carPrefab = GetCarPrefab(carIndex);
                            Seat[] seats = carPrefab.GetComponentsInChildren<Seat>();
                            int seatAmountToRead = reader.ReadInt32();
                            // Every seat index is read even when the prefab has fewer seats, so
                            // the stream stays aligned. Only existing seats are numbered.
                            if (seats.Length != seatAmountToRead)
                            {
                                LandLog.LogError($"Number of seats does not match for car: {carPrefab.name} Have seats: " + seats.Length + " Recieved: " + seatAmountToRead);
                            }
                            for (int j = 0; j < seatAmountToRead; j++)
                            {
                                int netIndex = reader.ReadInt32();
                                if (j >= seats.Length) { continue; }
                                seats[j].SetNetworkIndex(netIndex);
                            }
                            // The record starts with no visual car. RespawnVisualCar creates one
                            // when a chunk or seat packet needs it, and damage reports go out
                            // through ClientDamageCar.
                            TABGCarClient client = new TABGCarClient(null, seats, carTypeIdentifier, carIndex, this.ClientDamageCar);

                            this.m_Cars.Add(client);
                            byte partCount = reader.ReadByte();
                            for (int j = 0; j < partCount; j++)
                            {
                                byte partIndex = reader.ReadByte();
                                float partHealth = reader.ReadSingle();
                                // Part names use BinaryReader.ReadString, a 7-bit length prefix
                                // followed by UTF-8 bytes.
                                string partName = reader.ReadString();
                                client.InitPart(partIndex, partHealth, partName);
                            }
                        }

                        // Ring data: time of day, start wait and total time, then a byte count of
                        // size and speed pairs. The ring itself is spawned later through the game
                        // handler's settings.
                        float timeOfDay = reader.ReadSingle();
                        float startRingWait = reader.ReadSingle();
                        float ringTotalTime = reader.ReadSingle();
                        byte ringStates = reader.ReadByte();
                        float[] ringSizes = new float[ringStates];
                        float[] ringSpeeds = new float[ringStates];
                        for (int i = 0; i < ringStates; i++)
                        {
                            ringSizes[i] = reader.ReadSingle();
                            ringSpeeds[i] = reader.ReadSingle();
                        }
                        m_GameHandler.SetRingSettings(startRingWait, ringSizes, ringSpeeds, ringTotalTime);



                        //Brawl
                        int lives = reader.ReadInt32();
                        // Lives and kills to win are always present in the packet and are stored
                        // on the team standings, whatever the mode.
                        ushort killsToWin = reader.ReadUInt16();
                        m_TeamsAlive.InitLives(lives);
                        m_TeamsAlive.InitKillsToWin(killsToWin);
                        GameState state = (GameState)reader.ReadByte();
                        // The game state is forced, then a countdown state carries its remaining
                        // time.
                        m_GameHandler.ForceGameState(state);
                        if (state == GameState.CountDown)
                        {
                            float countDown = reader.ReadSingle();
                            m_GameHandler.ForceTick(countDown);
                        }
                        // In the flying or started state, outside Test mode, a bool says whether
                        // to fly. Flying spawns the plane on the given line; otherwise the local
                        // network is opened at once.
                        if (state == GameState.Flying || state == GameState.Started)
                        {
                            if (this.CurrentGameMode != GameMode.Test)
                            {
                                bool shallFly = reader.ReadBoolean();
                                LandLog.Log("Shall fly! " + shallFly);
                                if (shallFly)
                                {
                                    Vector3 start;
                                    start.x = reader.ReadSingle();
                                    start.y = reader.ReadSingle();
                                    start.z = reader.ReadSingle();
                                    Vector3 end;
                                    end.x = reader.ReadSingle();
                                    end.y = reader.ReadSingle();
                                    end.z = reader.ReadSingle();
                                    this.StartFlying(start, end);
                                }
                                else
                                {
                                    LocalPlayer.NetworkPlayerHandler.OpenNetwork();
                                }
                            }
                        }

                        this.UpdateTimeOfDay(timeOfDay);
                        if (hasCar)
                        {
                            // The local player is seated in its car only after the car records
                            // exist.
                            this.HandleLocalPlayerInsideCarMidGame(midGameCarIndex, midGameSeatIndex);
                        }
                        if (this.m_SubScenesManager != null)
                        {
                            this.m_SubScenesManager.Go();
                        }
                        // m_Inited is set before InitGame and the anti-cheat session start, so the
                        // gated handlers begin working from here.
                        this.m_Inited = true;
                        this.InitGame();
                        Easy_AC_Client.BeginSession();
                        return;
                    }
                    // A remote join carries gear, a bool and, when data remains, a colour int.
                    int gearAmount = ReadLength(reader, sizeof(int));
                    gearData = new int[gearAmount];
                    for (int i = 0; i < gearAmount; i++)
                    {
                        gearData[i] = reader.ReadInt32();
                    }
                    sky = reader.ReadBoolean();
                    colour = 0;
                    // PeekChar returns -1 at the end of the stream, so a packet without the colour
                    // leaves it at 0.
                    if (reader.PeekChar() != -1)
                    {
                        colour = reader.ReadInt32();
                    }
                }
            }
            // Remote joins that arrive before the local join are dropped, since LocalPlayer is
            // needed to place them in teams.
            if (!this.m_Inited)
            {
                LandLog.LogError("Recieves login info for new players when local players has not joined yet, returning...");
                return;
            }
            LandLog.Log(name + " Joined!");
            // No weapon is passed, so the new player starts with int.MaxValue, meaning none.
            this.SpawnRemotePlayer(name, index, groupIndex, gearData, sky, colour);
            this.AssignPlayersTeamIndex();
        }

        private void InitGame()
        {
            switch (this.CurrentGameMode)
            {
                case GameMode.BattleRoyale:
                    break;
                case GameMode.Brawl:
                    break;
                case GameMode.Test:
                    break;
                case GameMode.Bomb:
                    break;
            }
        }

        private void HandleLocalPlayerInsideCarMidGame(int carID, int seatID)
        {
            LandLog.Log("Handling localplayer inside car in midgame: " + carID + " : " + seatID);
            TABGPlayerClient player = LocalPlayer;
            TABGCarClient newCar = m_Cars.Find((c) => c.CarIndex == carID);
            // A record without a visual car gets one spawned at the origin before the seat is
            // looked up.
            if (newCar.CarReference == null)
            {
                LandLog.LogError("Seat Accept but Car Is Null, Respawning Car...");
                this.RespawnVisualCar(newCar);
            }
            TABGClientSeat updatedSeat = newCar.FindSeat(seatID);
            if (player == null)
            {
                LandLog.LogError("Cannot find local Player: ");
            }
            if (updatedSeat == null)
            {
                LandLog.LogError("Cannot find Seat with index: " + seatID);
            }
            if (player != null)
            {
                // Only a driver seat switches the car to local driving. Passengers are only
                // seated.
                if (player == LocalPlayer && updatedSeat.DriverSeat)
                {
                    newCar.CarReference.LocalDrive();
                }
                player.UpdateDrivingState(updatedSeat.DriverSeat, newCar);
                NetworkPlayer networkPlayer = player.NetworkPlayerHandler;
                if (networkPlayer != null)
                {
                    networkPlayer.Sit(updatedSeat.SeatReference, SeatAction.GetIn, newCar.CarReference.mainRig.position, newCar.CarReference.mainRig.rotation);
                }
                else
                {
                    LandLog.LogError("Cant find NetworkPlayer that wants to sit!!!");
                }
            }
        }

        public void UpdateTimeOfDay(float time)
        {
            // Does nothing in scenes without a DayAndNightCycle.
            DayAndNightCycle dayAndNight = FindObjectOfType<DayAndNightCycle>();
            if (!dayAndNight)
            {
                return;
            }
            dayAndNight.SyncTimeOfDay(time);
        }

        #endregion

        #region OutgoingPackets

        private void SendMessageToServer(EventCode eventCode, byte[] data, bool reliable)
        {
            // Every outgoing packet passes through here. The buffers in this region wrap fixed
            // arrays in MemoryStream, which cannot grow, so they are sized to what the writer puts
            // in; bytes the writer does not reach stay zero.
            ServerConnector.Instance.SendMessageToServer(eventCode, data, reliable);
        }

        public void SendNetworkPlayerTransmitterPackage(byte transmitterID, byte[] package)
        {
            // One byte for the transmitter id, then the payload. An empty payload sends just the
            // id.
            byte[] transmitterPackage = new byte[1 + package.Length];
            using (var m = new MemoryStream(transmitterPackage))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(transmitterID);
                    if (package.Length > 0)
                    {
                        writer.Write(package);
                    }
                }
            }
            this.SendMessageToServer(EventCode.NetworkPlayerTransmittedPackage, transmitterPackage, true);
        }

        public void SendCatchPhrase()
        {
            // The packet has no body; the event code alone asks for the catchphrase.
            this.SendMessageToServer(EventCode.SendCatchPhrase, new byte[0], reliable: true);
        }

        private void RandomizeBossResult()
        {
            // Range(0, 2) on ints excludes the upper bound, so it returns 0 or 1 and win has even
            // odds. The difficulty sent is 0.
            bool win = UnityEngine.Random.Range(0, 2) == 1;
            this.SendBossResultToServer(win, 0);
        }

        public void SendBossResultToServer(bool win, byte diff)
        {
            // Two bytes: the win bool and the difficulty byte.
            byte[] data = new byte[2];

            using (var m = new MemoryStream(data))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(win);
                    writer.Write(diff);
                }
            }
            this.SendMessageToServer(EventCode.BossFightResult, data, reliable: true);
        }

        private void SearchForNewSpectator(bool Additive, bool findAll = false)
        {
            // Only asks the server for a target. The spectated player changes when a spectate or
            // death packet assigns one.
            TABGPlayerClient spectatingPlayer = null;

            List<TABGPlayerClient> potentialSpectators = null;
            if (findAll)
            {
                potentialSpectators = this.m_AlivePlayers;
            }
            else
            {
                potentialSpectators = this.m_AlivePlayers.FindAll((p) => p.GroupIndex == LocalPlayer.GroupIndex);
            }
            if (this.m_SpectatingPlayer == null)
            {
                // With no current target, the first alive candidate is picked, falling back to any
                // alive player.
                spectatingPlayer = potentialSpectators.Find((p) => !p.IsDead);
                if(spectatingPlayer == null)
                {
                    spectatingPlayer = this.m_AlivePlayers.Find((p) => !p.IsDead);
                }
                RequestNewSpectator(spectatingPlayer);
                LandLog.Log("Has No Spectator: Found One, PLayer: " + spectatingPlayer.PlayerIndex + " : " + spectatingPlayer.PlayerName);
                return;
            }
            // Finds the current target's position among the candidates. If it is missing, the
            // position ends at Count.
            int arrayIndex = 0;
            for (int i = 0; i < potentialSpectators.Count; i++)
            {
                if (potentialSpectators[i].PlayerIndex == m_SpectatingPlayer.PlayerIndex)
                {
                    break;
                }
                arrayIndex++;
            }
            if (!Additive)
            {
                arrayIndex--;
            }
            else
            {
                arrayIndex++;
            }
            // Wraps at both ends. For example, with 3 candidates and the current one at position
            // 2, stepping forward gives 0. A missing target goes to 0 going forward and to the
            // last candidate going back.
            if (arrayIndex >= potentialSpectators.Count)
            {
                arrayIndex = 0;
            }
            if (arrayIndex < 0)
            {
                arrayIndex = potentialSpectators.Count - 1;
            }
            spectatingPlayer = potentialSpectators[arrayIndex];
            RequestNewSpectator(spectatingPlayer);
        }

        public List<TABGPlayerClient> GetDeadTeamMates()
        {
            // Dead players of the local group, in dead-list order.
            return this.m_DeadPlayers.FindAll((p) => p.GroupIndex == this.LocalPlayer.GroupIndex);
        }

        public bool HasDeadTeamMates()
        {
            return this.GetDeadTeamMates().Count > 0;
        }

        private bool CheckIfHasSoul(int cost = 1)
        {

            // Consumes cost souls when enough are held. Otherwise it returns false and consumes
            // nothing. For example, with 2 souls a cost of 3 fails and keeps both, while a cost of
            // 1 succeeds and leaves 1.
            if(Player.localPlayer.m_inventory.GetCountOfSoulsInInventory() < cost)
            {
                return false;
            }

            Player.localPlayer.m_inventory.RemoveItem(SOUL_ITEM_INDEX, cost, Pickup.EquipSlots.None);
            LandLog.Log("HAS SOUL!");
            return true;
        }

        public void ClientRequestProjectileSyncEvent(int syncIndex, bool removed, byte[] additionalData, bool everyone, bool includeSelf, bool isStatic)
        {
            // 8 bytes of header: the int index and four bool flags, then the payload. A null
            // payload sends only the header.
            byte[] package = additionalData == null ? new byte[0] : additionalData;
            byte[] data = new byte[8 + package.Length];
            using (var m = new MemoryStream(data))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(syncIndex);
                    writer.Write(removed);
                    writer.Write(everyone);
                    writer.Write(includeSelf);
                    writer.Write(isStatic);
                    writer.Write(package);
                }
            }
            this.SendMessageToServer(EventCode.RequestSyncProjectileEvent, data, true);
        }

        public void ClientRequestCleanseCurse(Curse curse, int cost = 3)
        {
            // Three souls by default. They are consumed before the request is sent, and the curse
            // index is narrowed to one byte.
            if(!this.CheckIfHasSoul(cost))
            {
                return;
            }
            byte index = (byte)this.m_CurseDatabase.GetCurseIndex(curse);
            byte[] msg = new byte[] { LocalPlayer.PlayerIndex, index };
            SendMessageToServer(EventCode.RequestCurseCleanse, msg, reliable: true);
            LandLog.Log("Requesting to summon blessing: " + LocalPlayer.PlayerIndex);
        }

        public void ClientRequestChangeBlessings(int b1, int b2, int b3)
        {
            // 13 bytes: the local index and three int blessing identifiers.
            byte[] msg = new byte[13];
            using (var m = new MemoryStream(msg))
            {
                using(var writer = new BinaryWriter(m))
                {
                    writer.Write(this.LocalPlayer.PlayerIndex);
                    writer.Write(b1);
                    writer.Write(b2);
                    writer.Write(b3);
                }
            }
            SendMessageToServer(EventCode.RequestBlessing, msg, reliable: true);
        }

        public void ClientRequestSummonBlessing(int slotIndex, Curse blessing, int cost = 1)
        {
            if (!this.CheckIfHasSoul(cost))
            {
                return;
            }
            // Three bytes: the local index, the slot narrowed to a byte, and the blessing index
            // narrowed to a byte.
            byte index = (byte)this.m_CurseDatabase.GetBlessingIndex(blessing);
            byte[] msg = new byte[] { LocalPlayer.PlayerIndex, (byte)slotIndex, index };
            SendMessageToServer(EventCode.RequestBlessing, msg, reliable: true);
            LandLog.Log("Requesting to summon blessing: " + LocalPlayer.PlayerIndex);
        }

        public void ClientRequestRespawnTeamMate(TABGPlayerClient deadTeamMate = null, int cost = 1)
        {
            
            if(!this.CheckIfHasSoul(cost))
            {
                return;
            }
            if (!this.HasDeadTeamMates())
            {
                LandLog.LogError("Cant find dead teammate with group Index: ");
                return;
            }
            // Without an explicit target, the first dead teammate is chosen.
            if(deadTeamMate == null)
            {
                deadTeamMate = this.GetDeadTeamMates()[0];
            }
            byte[] bytesToSend = new byte[5];
            using (var m = new MemoryStream(bytesToSend))
            {
                using (var writer = new BinaryWriter(m))
                {
                    // The literal 0 is written as a 4-byte int, so the five bytes are that zero
                    // followed by the teammate's index.
                    writer.Write(0);
                    writer.Write(deadTeamMate.PlayerIndex);
                }
            }
            SendMessageToServer(EventCode.RequestRespawnTeamMate, bytesToSend, reliable: true);
            LandLog.Log("Requesting to revive dead Teammate: " + deadTeamMate.PlayerName);
        }

        public void RequestClickInteract(WorldDrop drop)
        {
            int index = drop.NetworkIndex;
            // 5 bytes: the local index and the drop's int network index.
            byte[] data = new byte[5];
            using(MemoryStream stream = new MemoryStream(data))
            {
                using(BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(this.LocalPlayer.PlayerIndex);
                    writer.Write(index);
                }
            }
            SendMessageToServer(EventCode.RequestClickInteract, data, reliable: true);
        }
        public void RequestNewHealthState(float newHealth, byte index)
        {
            // 5 bytes: the given index and the float health.
            byte[] byteWithLocalIndex = new byte[5];
            using (var m = new MemoryStream(byteWithLocalIndex))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(index);
                    writer.Write(newHealth);
                }
            }
            this.SendMessageToServer(EventCode.RequestHealthState, byteWithLocalIndex, reliable: true);
        }

        private void RequestNewSpectator(TABGPlayerClient playerToSpectate)
        {
            LandLog.Log("Requesting for new Spectator..." + playerToSpectate.PlayerIndex);
            byte[] msg = new byte[] { playerToSpectate.PlayerIndex };
            SendMessageToServer(EventCode.SpectatorRequest, msg, reliable: true);
        }

        private void RemoveOldSpectator()
        {
            // The spectated player's handler stops spectating if it exists. The target is then
            // cleared and listeners told.
            if (this.m_SpectatingPlayer != null)
            {
                LandLog.Log("Switching spec, disabling camera");
                if (m_SpectatingPlayer.NetworkPlayerHandler)
                {
                    this.m_SpectatingPlayer.NetworkPlayerHandler.StopSpectating();
                }
            }
            this.m_SpectatingPlayer = null;
            if (this.m_OnSpectatorChangedAction != null)
            {
                this.m_OnSpectatorChangedAction.Invoke();
            }
        }

        private void AssignNewSpectator(byte index)
        {
            // Looks the index up among the alive only, so a dead or unknown index ends on the
            // spectator screen.
            TABGPlayerClient newSpectatingPlayer = FindAlivePlayer(index);
            AssignNewSpectator(newSpectatingPlayer);
        }

        private void AssignNewSpectator(TABGPlayerClient foundPlayerToSpectate)
        {
            this.DisableSpectatorScreen();
            this.RemoveOldSpectator();
            // A null target leaves the spectator screen showing and no one spectated.
            if (foundPlayerToSpectate == null)
            {
                this.EnableSpectatorScreen();
                return;
            }
            // A target without an object is respawned at its last known position first, so the
            // camera has something to follow.
            if(foundPlayerToSpectate.PlayerObject == null)
            {
                RespawnPlayer(foundPlayerToSpectate, foundPlayerToSpectate.Health, foundPlayerToSpectate.PlayerPosition, foundPlayerToSpectate.PlayerIndex);
            }
            this.m_SpectatingPlayer = foundPlayerToSpectate;
            this.m_SpectatingPlayer.NetworkPlayerHandler.StartSpectating();
            Player.spectatingPlayer = m_SpectatingPlayer.PlayerObject.GetComponent<Player>();


            AssignAllStreamers streamers = FindObjectOfType<AssignAllStreamers>();
            if (streamers)
            {
                streamers.AssignToStreamer(this.m_SpectatingPlayer.PlayerHip);
            }

            if (this.m_OnSpectatorChangedAction != null)
            {
                this.m_OnSpectatorChangedAction.Invoke();
            }
        }

        public void SendPassangerUpdate(Vector2 lookRotation, bool ads)
        {
            // 10 bytes: the index, two look floats and the ADS bool, sent unreliably.
            byte[] updatePack = new byte[10];
            using (var m = new MemoryStream(updatePack))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(this.LocalPlayer.PlayerIndex);
                    writer.Write(lookRotation.x);
                    writer.Write(lookRotation.y);
                    writer.Write(ads);
                }
            }
            SendMessageToServer(EventCode.PassangerUpdate, updatePack, reliable: false);
        }

        public void ClientDoMiscEffect(byte victim, byte effectID, float amount, float duration)
        {
            // 12 bytes: the victim, the Misc tag, the local index, the effect id, then amount and
            // duration. HandlePlayerEffect reads the same order.
            byte[] package = new byte[12];
            using (var m = new MemoryStream(package))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(victim);
                    writer.Write((byte)WeaponEffect.Misc);
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(effectID);
                    writer.Write(amount);
                    writer.Write(duration);
                }
            }
            this.SendMessageToServer(EventCode.PlayerEffect, package, reliable: true);
        }

        public void ClientDoMiscEffectVector3(byte victim, byte effectID, Vector3 vector3)
        {
            // 16 bytes: the victim, the Vector3 tag, the local index, the effect id, then three
            // floats.
            byte[] package = new byte[16];
            using (var m = new MemoryStream(package))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(victim);
                    writer.Write((byte)WeaponEffect.PlayerEffectVector3);
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(effectID);
                    writer.Write(vector3.x);
                    writer.Write(vector3.y);
                    writer.Write(vector3.z);
                }
            }
            this.SendMessageToServer(EventCode.PlayerEffect, package, reliable: true);
        }


        public void ClientDoEffect(byte victim, WeaponEffect w, float rangeMultiplier)
        {
            // 6 bytes: the victim, the effect byte and the range multiplier float, which
            // HandlePlayerEffect reads as strength.
            byte[] package = new byte[6];
            using (var m = new MemoryStream(package))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(victim);
                    writer.Write((byte)w);
                    writer.Write(rangeMultiplier);
                }
            }
            this.SendMessageToServer(EventCode.PlayerEffect, package, reliable: true);
        }

        public void TranscendToGod()
        {
            // ORs the Transcended flag into the local state, keeping the other flags, and sends
            // the result.
            TABGPlayerState state = this.LocalPlayer.PlayerState;
            state |= TABGPlayerState.Transcended;
            this.LocalPlayer.UpdatePlayerState(state);
            this.SendLocalPlayerState();
        }

        public void RipShitUp()
        {
            // ORs the Buff flag into the local state, keeping the other flags, and sends the
            // result.
            TABGPlayerState state = this.LocalPlayer.PlayerState;
            state |= TABGPlayerState.Buff;
            this.LocalPlayer.UpdatePlayerState(state);
            this.SendLocalPlayerState();
        }

        private void SendLocalPlayerState()
        {
            TABGPlayerState state = this.LocalPlayer.PlayerState;
            // Two raw bytes: the index and the state, which HandlePlayerStateChanged reads
            // directly.
            byte[] bytes = new byte[2] { LocalPlayer.PlayerIndex, (byte)state };
            SendMessageToServer(EventCode.PlayerState, bytes, reliable: true);
        }

        public void SendChatMessage(string text)
        {
            byte[] textBytes = Encoding.Unicode.GetBytes(text);
            // For example, "hi" encodes to 4 UTF-16 bytes, giving a 6-byte packet: the index,
            // length 4, then the text. The length is stored in a single byte.
            byte[] chatBytes = new byte[2 + textBytes.Length];
            using (var m = new MemoryStream(chatBytes))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write((byte)textBytes.Length);
                    writer.Write(textBytes);
                }
            }
            SendMessageToServer(EventCode.ChatMessage, chatBytes, reliable: true);
        }

        public void StartReviving(byte friendIndex)
        {
            ReviveState state = ReviveState.Start;
            // 4 bytes: the state, the local index, the local group and the friend's index.
            // StopReviving and FinishedReviving use the same layout.
            byte[] bytes = new byte[4];
            using (MemoryStream m = new MemoryStream(bytes))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write((byte)state);
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(LocalPlayer.GroupIndex);
                    writer.Write(friendIndex);
                }
            }
            SendMessageToServer(EventCode.ReviveState, bytes, reliable: true);
        }

        public void StopReviving(byte friendIndex)
        {
            LandLog.Log("Client Stopped Reviving teammate: " + friendIndex);
            ReviveState state = ReviveState.Stop;
            byte[] bytes = new byte[4];
            using (MemoryStream m = new MemoryStream(bytes))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write((byte)state);
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(LocalPlayer.GroupIndex);
                    writer.Write(friendIndex);
                }
            }
            SendMessageToServer(EventCode.ReviveState, bytes, reliable: true);
        }

        public void FinishedReviving(byte friendIndex)
        {
            ReviveState state = ReviveState.Finished;
            byte[] bytes = new byte[4];
            using (MemoryStream m = new MemoryStream(bytes))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write((byte)state);
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(LocalPlayer.GroupIndex);
                    writer.Write(friendIndex);
                }
            }
            SendMessageToServer(EventCode.ReviveState, bytes, reliable: true);
        }

        public void ClientDamageCar(int carIndex, byte carPartIndex, float newHealth)
        {
            // 10 bytes: the local index, the part byte, the int car index and the float health.
            byte[] data = new byte[10];
            using(MemoryStream stream = new MemoryStream(data))
            {
                using(BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(carPartIndex);
                    writer.Write(carIndex);
                    writer.Write(newHealth);
                }
            }
            this.SendMessageToServer(EventCode.CarDamage, data, reliable: true);
        }

        public void ClientAddMarker(Vector3 position, Vector3 normal, MarkerType t = MarkerType.Marker)
        {
            byte action = (byte)MarkerActionType.Add;
            // 27 bytes: the index, the action, two vectors and the marker type.
            byte[] data = new byte[27];
            using(MemoryStream stream = new MemoryStream(data))
            {
                using(BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(action);
                    writer.Write(position.x);
                    writer.Write(position.y);
                    writer.Write(position.z);
                    writer.Write(normal.x);
                    writer.Write(normal.y);
                    writer.Write(normal.z);
                    writer.Write((byte)t);
                }
            }
            this.SendMessageToServer(EventCode.PlayerMarkerAdded, data, reliable: true);
        }

        public void ClientRemoveMarker()
        {
            byte action = (byte)MarkerActionType.Remove;
            // 2 bytes: the index and the Remove action, sent under the same event code as adding a
            // marker.
            byte[] data = new byte[2];
            using (MemoryStream stream = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(action);
                }
            }

            this.SendMessageToServer(EventCode.PlayerMarkerAdded, data, reliable: true);
        }

        public void SendCarTempUpdate(Vector3 carPos, Quaternion carRot, int carIndex)
        {
            byte[] rotBytes = NetworkOptimizationHelper.OptimizeQuaternion(carRot);
            // 13 + rotation + 4: the index and position, the packed rotation, then the int car
            // index. It is sent unreliably.
            byte[] update = new byte[13 + rotBytes.Length + 4];
            using (var m = new MemoryStream(update))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(carPos.x);
                    writer.Write(carPos.y);
                    writer.Write(carPos.z);
                    writer.Write(rotBytes);
                    writer.Write(carIndex);
                }
            }
            SendMessageToServer(EventCode.CarTemporaryUpdate, update, reliable: false);
        }

        public void SendCarUpdate(Vector3 carPos, Quaternion carRot, Vector3 carInput, CarDrivingState state)
        {
            byte[] rotBytes = NetworkOptimizationHelper.OptimizeQuaternion(carRot);
            byte[] inputBytes = NetworkOptimizationHelper.OptimizeDirection(carInput);
            // 14 + rotation + input: the index, the position, the packed rotation and direction,
            // then the state byte. It is sent unreliably.
            byte[] update = new byte[14 + rotBytes.Length + inputBytes.Length];
            using (var m = new MemoryStream(update))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(carPos.x);
                    writer.Write(carPos.y);
                    writer.Write(carPos.z);
                    writer.Write(rotBytes);
                    writer.Write(inputBytes);
                    writer.Write((byte)state);
                }
            }
            SendMessageToServer(EventCode.CarUpdate, update, reliable: false);
        }

        public void ClientChangedWeapon(short w1, short w2, short w3, short w4, short w5, short throwable, byte slotFlag, short[] allAttachments)
        {
            byte attachmentsAmount = (byte)allAttachments.Length;
            // 14 + 1 + 2 per attachment: index, flag, five shorts, a count byte, the attachment
            // shorts, then the throwable. For example, 2 attachments give 19 bytes.
            byte[] weaponPacket = new byte[14 + (1 + 2 * attachmentsAmount)];
            using (var m = new MemoryStream(weaponPacket))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(slotFlag);
                    writer.Write(w1);
                    writer.Write(w2);
                    writer.Write(w3);
                    writer.Write(w4);
                    writer.Write(w5);
                    writer.Write(attachmentsAmount);
                    for (int i = 0; i < attachmentsAmount; i++)
                    {
                        writer.Write(allAttachments[i]);
                    }
                    writer.Write(throwable);
                }
            }
            this.SendMessageToServer(EventCode.WeaponChange, weaponPacket, reliable: true);
        }

        public void SendPlayerFireUpdate(FiringMode mode, int ammoType, byte[] extraData = null)
        {
            if(extraData == null)
            {
                extraData = new byte[0];
            }
            // 6 bytes of header: the index, the mode byte and the int ammo type. Extra data
            // follows unchanged.
            byte[] fireUpdate = new byte[6 + extraData.Length];
            using (var m = new MemoryStream(fireUpdate))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write((byte)mode);
                    writer.Write(ammoType);
                    if(extraData.Length > 0)
                    {
                        writer.Write(extraData);
                    }
                }
            }
            SendMessageToServer(EventCode.PlayerFire, fireUpdate, reliable: true);
        }

        public void SendPlayerUpdate(Vector3 pos, Vector2 rot, Vector3 movementDir, byte movementFlags, bool ads)
        {
            byte[] dirBytes = NetworkOptimizationHelper.OptimizeDirection(movementDir);
            // 23 + direction bytes: the index, position, two rotation floats, the ADS bool, the
            // packed direction and the movement flags byte. It is sent unreliably.
            byte[] posUpdate = new byte[23 + dirBytes.Length];
            using (var m = new MemoryStream(posUpdate))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                    writer.Write(rot.x);
                    writer.Write(rot.y);
                    writer.Write(ads);
                    writer.Write(dirBytes);
                    writer.Write(movementFlags);
                }
            }
            SendMessageToServer(EventCode.PlayerUpdate, posUpdate, reliable: false);
        }

        public void ClientChangeGear(int[] gear)
        {
            int gearCount = gear.Length;
            // 1 + 4 + 4 per gear item. For example, 3 items give 17 bytes.
            byte[] update = new byte[(gearCount * 4) + 4 + 1];
            using (var m = new MemoryStream(update))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(gearCount);
                    for (int i = 0; i < gearCount; i++)
                    {
                        writer.Write(gear[i]);
                    }
                }
            }
            SendMessageToServer(EventCode.GearChange, update, reliable: true);
        }

        public void ClientRequestHeal(int healItemIndex)
        {
            LandLog.Log("Requesting healing...");
            // 5 bytes: the index and the int heal item.
            byte[] data = new byte[5];
            using (MemoryStream m = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(healItemIndex);
                }
            }
            SendMessageToServer(EventCode.RequestHealing, data, reliable: true);
        }

        public void ClientRequestPlaneDrop(Vector3 forward)
        {
            // 13 bytes: the index and three floats. ClientSkydivingLand uses the same size for the
            // landing position.
            byte[] data = new byte[13];
            using (MemoryStream m = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(forward.x);
                    writer.Write(forward.y);
                    writer.Write(forward.z);
                }
            }
            SendMessageToServer(EventCode.RequestAirplaneDrop, data, reliable: true);
        }

        public void ClientSkydivingLand(Vector3 pos)
        {
            byte[] data = new byte[13];
            using (MemoryStream m = new MemoryStream(data))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                }
            }
            SendMessageToServer(EventCode.PlayerLand, data, reliable: true);
        }

        public void ClientRequestSeat(Seat seat, SeatAction action)
        {
            // Seats outside a Car are ignored. The car record must match the visual car and
            // contain the seat before anything is sent.
            Car carRef = seat.GetComponentInParent<Car>();
            if(carRef == null) { return; }

            TABGCarClient newCar = m_Cars.Find((c) => c.CarReference == carRef);
            if(newCar == null)
            {
                LandLog.LogError("Cant find carRef for seat: " + seat.NetworkIndex, seat);
                return;
            }
            if (newCar.FindSeat(seat.NetworkIndex) == null)
            {
                LandLog.LogError("Cant Find Seat With Index: " + seat.NetworkIndex);
                return;
            }
            int carIndex = newCar.CarIndex;
            // 10 bytes: the index, the int car index, the seat's network index and the action
            // byte.
            byte[] bytes = new byte[10];
            using (MemoryStream m = new MemoryStream(bytes))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(carIndex);
                    writer.Write(seat.NetworkIndex);
                    writer.Write((byte)action);
                }
            }
            SendMessageToServer(EventCode.RequestSeat, bytes, reliable: true);
        }


        public void ClientRequestTalkingRockThrow(Vector3 pos, Vector3 rot, string text)
        {
            byte[] textBytes = Encoding.Unicode.GetBytes(text);
            // Same layout as SendChatMessage, sent under ThrowChatMessage. Only the index, length
            // and text are written.
            byte[] chatBytes = new byte[2 + textBytes.Length];
            using (MemoryStream m = new MemoryStream(chatBytes))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write((byte)textBytes.Length);
                    writer.Write(textBytes);
                }
            }
            SendMessageToServer(EventCode.ThrowChatMessage, chatBytes, reliable: true);
        }

        public void ClientRequestThrow(int index, int count, Vector3 pos, Vector3 rot)
        {
            // 33 bytes: the index, two ints and two vectors.
            byte[] itemThrowPackage = new byte[33];
            using (MemoryStream m = new MemoryStream(itemThrowPackage))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(index);
                    writer.Write(count);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                    writer.Write(rot.x);
                    writer.Write(rot.y);
                    writer.Write(rot.z);
                }
            }
            SendMessageToServer(EventCode.RequestItemThrow, itemThrowPackage, reliable: true);
        }

        public void SendAdminCommand(string commandName, [CanBeNull]byte[] parameterData)
        {
            // BinaryWriter.Write(string) writes a 7-bit length prefix and UTF-8 bytes. The buffer
            // is sized at two bytes per character plus the parameters, and bytes the writer does
            // not fill stay zero.
            byte[] commandBytes = new byte[commandName.Length * sizeof(char) + (parameterData == null ? 0 : parameterData.Length)];
            using (var m = new System.IO.MemoryStream(commandBytes))
            {
                using (var writer = new System.IO.BinaryWriter(m))
                {
                    writer.Write(commandName);
                    if (parameterData != null && parameterData.Length != 0)
                    {
                        writer.Write(parameterData);
                    }
                }
            }
            SendMessageToServer(EventCode.AdminCommand, commandBytes, reliable: true);
        }

        public void ClientRequestDrop(int index, int count, Vector3 pos)
        {
            // 21 bytes: the index, two ints and a position.
            byte[] itemThrowPackage = new byte[21];
            using (MemoryStream m = new MemoryStream(itemThrowPackage))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(index);
                    writer.Write(count);
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                }
            }
            SendMessageToServer(EventCode.RequestItemDrop, itemThrowPackage, reliable: true);
        }

        public void ClientRequestPickUp(Pickup weaponPickUp, byte slot)
        {
            // 6 bytes: the index, the pickup's network index and the slot byte.
            byte[] weaponPickUpRequest = new byte[6];
            using (MemoryStream m = new MemoryStream(weaponPickUpRequest))
            {
                using (BinaryWriter writer = new BinaryWriter(m))
                {
                    writer.Write(LocalPlayer.PlayerIndex);
                    writer.Write(weaponPickUp.NetworkIndex);
                    writer.Write(slot);
                }
            }
            SendMessageToServer(EventCode.RequestWeaponPickUp, weaponPickUpRequest, reliable: true);
        }

        public void DamageEntity(byte entityIndex, float newHealth, Vector3 dir, ForceWrapper wrapper, byte specificOwner, bool dontReturnToSender)
        {
            Vector3 force = wrapper.Force;
            byte rigIndex = wrapper.RigIndex;
            byte forceMode = wrapper.ForceMode;
            bool hasForce = rigIndex != byte.MaxValue;
            // byte.MaxValue as specificOwner means the local player is the victim.
            byte victimIndex = specificOwner != byte.MaxValue ? specificOwner : LocalPlayer.PlayerIndex;
            int forceSize = 4 + 4 + 4 + 1 + 1;
            // A base of 19 bytes written (victim, entity, health, direction, flag), then 14 bytes
            // of force or 1 byte for dontReturnToSender. So 33 bytes with force and 20 without.
            byte[] damageData = new byte[4 + 4 + 4 + 4 + 1 + 1 + 1 + (hasForce ? forceSize : 1)];
            using (var m = new MemoryStream(damageData))
            {
                using (var writer = new BinaryWriter(m))
                {
                    writer.Write(victimIndex);
                    writer.Write(entityIndex);
                    writer.Write(newHealth);
                    writer.Write(dir.x);
                    writer.Write(dir.y);
                    writer.Write(dir.z);
                    writer.Write(hasForce);
                    if (hasForce)
                    {
                        writer.Write(force.x);
                        writer.Write(force.y);
                        writer.Write(force.z);
                        writer.Write(rigIndex);
                        writer.Write(forceMode);
                    }
                    else
                    {
                        writer.Write(dontReturnToSender);
                    }
                }
            }
            SendMessageToServer(EventCode.DamageEvent, damageData, reliable: true);

        }

        private void PingPhotonServer()
        {
            // A random token is registered with PingHandler and sent. The echo is turned into a
            // ping in HandlePingRecieved.
            int token = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            PingHandler.AddPingMessage(token);
            byte[] tokenBytes = BitConverter.GetBytes(token);
            this.SendMessageToServer(EventCode.Ping, tokenBytes, reliable: true);
        }
        private void PingUnityServer()
        {
            int token = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            PingHandler.AddPingMessage(token);
            byte[] tokenBytes = BitConverter.GetBytes(token);
            this.SendMessageToServer(EventCode.TABGPing, tokenBytes, reliable: true);
        }
        public void ClearWeaponsOfPlayers()
        {
            // int.MaxValue means no weapon, so respawned players come back unarmed.
            foreach(TABGPlayerClient player in this.AllPlayers)
            {
                player.ChangeWeaponType(int.MaxValue);
            }
        }
        #endregion

        private TABGPlayerClient FindNextInLinePlayer(byte startIndex)
        {
            // Tries startIndex and, when no player has it, calls itself with the next index.
            TABGPlayerClient player = FindPlayer(startIndex);
            if (player == null)
            {
                startIndex++;
                return FindNextInLinePlayer(startIndex);
            }
            return player;
        }

        public void RequestDefuse()
        {
            this.SendMessageToServer(EventCode.RequestDefuseBomb, new byte[0], reliable: true);
        }

        public void RequestPlantBomb()
        {
            Vector3 pos = this.LocalPlayer.PlayerPosition;
            // 12 bytes: the local player's position. The server replies through HandleBombPlanted.
            byte[] data = new byte[12];
            using(MemoryStream stream = new MemoryStream(data))
            {
                using(BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(pos.x);
                    writer.Write(pos.y);
                    writer.Write(pos.z);
                }
            }
            this.SendMessageToServer(EventCode.RequestPlantBomb, data, reliable: true);
        }

        public void RequestStopDefuse()
        {
            this.SendMessageToServer(EventCode.RequestStopDefuse, new byte[0], reliable: true);
        }

        public void RequestBuyWeapon(BuyGunWrapper wrap)
        {
            // The body comes from the wrapper's GetData as is.
            byte[] data = wrap.GetData();
            this.SendMessageToServer(EventCode.RequestPurchaseGun, data, reliable: true);
        }

        #region bomb events
        public void HandleBombStopDefuse(ClientPackage data)
        {
            // Only the local defuser stops; other players' stops are ignored.
            if(data.Buffer[0] == this.LocalPlayer.PlayerIndex)
            {
                this.LocalPlayer.NetworkPlayerHandler.StopDefuseBomb();
            }
        }
        public void HandleBombStartDefuse(ClientPackage data)
        {
            byte index;
            float duration;
            using(MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using( BinaryReader reader = new BinaryReader(stream))
                {
                    index = reader.ReadByte();
                    duration = reader.ReadSingle();
                }
            }
            // Only the local defuser starts, aimed at the planted bomb's transform for the given
            // duration.
            if(index == this.LocalPlayer.PlayerIndex)
            {
                this.LocalPlayer.NetworkPlayerHandler.StartDefuseBomb(this.m_PlantedBomb.transform, duration);
            }
        }

        public void HandleBombPlanted(ClientPackage data)
        {
            byte player;
            Vector3 pos;
            float timer;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the planting player, the position, then the timer. The timer is
                    // shown through GM_Timer under the "BombPlant" key.
                    player = reader.ReadByte();
                    pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    timer = reader.ReadSingle();
                }
            }
            LandLog.Log("Bomb planted by: " + player + " Timer: " + timer);
            GM_CustomEvent.instance?.DoCustomEventWithTag("Plant");
            GameObject bombInstance = GameObject.Instantiate(this.m_BombPlantedDrop, pos, Quaternion.identity);
            this.m_PlantedBomb = bombInstance;
            GM_Timer.instance.SetTimer(timer, "BombPlant");
        }
        #endregion
        public void HandlePlayerGunPurchase(ClientPackage data)
        {
            int weaponID, enumAttachment, nrOfAttachments, ammoQuantity;
            int[] attachments;
            byte buyingPlayer;
            using( MemoryStream stream = new MemoryStream(data.Buffer))
            {
                using(BinaryReader reader = new BinaryReader(stream))
                {
                    // Layout: the buyer, a float, the weapon id, two ints, then a length-checked
                    // list of attachment ints.
                    buyingPlayer = reader.ReadByte();
                    float moneySpent = reader.ReadSingle(); //Not used atm.
                    weaponID = reader.ReadInt32();
                    enumAttachment = reader.ReadInt32(); //Not used atm.
                    ammoQuantity = reader.ReadInt32();
                    nrOfAttachments = ReadLength(reader, sizeof(int));
                    attachments = new int[nrOfAttachments];
                    for (int i = 0; i < nrOfAttachments; i++)
                    {
                        attachments[i] = reader.ReadInt32();
                    }
                }
            }
            LandLog.Log("Handle gun purchase: " + buyingPlayer + " :  " + weaponID);
            if (buyingPlayer == this.LocalPlayer.PlayerIndex)
            {
                // Only the local buyer gets the weapon, two frames later.
                Action callback = delegate
                {
                    AttachWeaponToLocalPLayer(weaponID, nrOfAttachments, attachments, ammoQuantity);
                };
                this.StartCoroutine(WaitFramesThen(2, callback));
            }
        }
        private void AttachWeaponToLocalPLayer(int weaponID, int nrOfAttachments, int[] attachments, int ammoQuantity)
        {
            LandLog.Log("Callback from server buyiung gunzzz");
            GameObject weaponPrefab = this.m_LootDatabase.GetDataEntry(weaponID).prefab;
            GameObject[] attachmentPrefabs = new GameObject[nrOfAttachments];
            for (int i = 0; i < nrOfAttachments; i++)
            {
                attachmentPrefabs[i] = this.m_LootDatabase.GetDataEntry(attachments[i]).prefab;
            }
            // A copy of the weapon's Pickup is picked up in full. If the prefab's Gun has an ammo
            // type, that ammo is created with the bought quantity and picked up too.
            Player.localPlayer.m_interactionHandler.PickUp(GameObject.Instantiate<Pickup>(weaponPrefab.GetComponent<Pickup>()), true, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
            Gun gun = weaponPrefab.GetComponent<Gun>();
            if (gun && gun.m_ammoType)
            {
                GameObject ammo = GameObject.Instantiate(gun.m_ammoType);
                ammo.GetComponent<Pickup>().m_quanitity = ammoQuantity;
                Player.localPlayer.m_interactionHandler.PickUp(ammo.GetComponent<Pickup>(), true, Pickup.EquipSlots.None, InteractionHandler.PickupMode.Full);
            }
        }

        public void BrawlEnded(byte indexOfWinner, float waitTime)
        {
            // Outside Brawl it logs and does nothing.
            if (this.CurrentGameMode != GameMode.Brawl) { LandLog.LogError("Trying to end brawl but the current game mode does not match?"); return; }
            this.StartCoroutine(BrawlEndCoroutine(indexOfWinner, waitTime));
        }

        private IEnumerator BrawlEndCoroutine(byte indexOfWinner, float time)
        {
            // The winning team is looked up before the wait, so it must still be in m_TeamsAlive.
            var winnersInTeam = this.GetPlayersInTeam(indexOfWinner).PlayersInTeam;
            string winners = "Winners\n";
            for (int i = 0; i < winnersInTeam.Count; i++)
            {
                winners += winnersInTeam[i].PlayerName + "\n";
            }
            yield return new WaitForSecondsRealtime(time);
            if (this.LocalPlayer.PlayerObject != null)
            {
                GameObject.Destroy(this.LocalPlayer.PlayerObject);
            }
            int amountOfPlayers = this.m_AlivePlayers.Count;
            for (int i = 0; i < amountOfPlayers; i++)
            {
                GameObject playerObject = this.m_AlivePlayers[i].PlayerObject;
                if (playerObject != null)
                {
                    GameObject.Destroy(playerObject);
                    // Waits one frame after each destroyed body.
                    yield return 0;
                }
            }

            ClientGameHandler.UIHandler.HideHUD();
            BattleCameraTAG battleCamera = FindObjectOfType<BattleCameraTAG>();
            battleCamera.Init();
            // The scoreboard shows for 5 seconds, then the camera goes to the podium for 5 more
            // before the menu loads. With a wait time of 3, the menu comes about 13 seconds plus a
            // few frames later.
            float scoreBoardTime = 5f;
            this.m_ShowScoreBoardForSecondsAction.Invoke(scoreBoardTime);
            this.SpawnScoresPodium(winnersInTeam);
            yield return new WaitForSecondsRealtime(scoreBoardTime);
            battleCamera.GoToPodium();
            yield return new WaitForSecondsRealtime(scoreBoardTime);
            Landfall.Network.ReloadScene.LoadMenuSceneNow();
        }

        public void OnConnectionProblem()
        {
            // Connection problems and their solution are forwarded to the game handler.
            this.m_GameHandler.ConnectionProblem();
        }

        public void OnConnectionProblemSolved()
        {
            this.m_GameHandler.ConnectionProblemSolved();
        }

        public void StartFlying(Vector3 start, Vector3 end)
        {
            // The local network is halted before the plane spawns. The drop handlers open it
            // again.
            this.KillLocalPlayerNetwork();
            this.SpawnPlane(start, end);
        }

        public void OpenDoors()
        {
            var doors = FindObjectsOfType<MapDoorTAG>();
            for (int i = 0, amount = doors.Length; i < amount; i++)
            {
                MapDoorTAG door = doors[i];
                BrawlSpawnHouseTag spawner = door.GetComponentInParent<BrawlSpawnHouseTag>();
                // Doors open only when their parent BrawlSpawnHouseTag belongs to the local group.
                if(spawner.TeamID == this.LocalPlayer.GroupIndex)
                {
                    door.OpenDoor();
                }
            }
        }

        private void SpawnScoresPodium(List<TABGPlayerClient> players)
        {
            // Fills the scene's podium with the winners.
            ScorePodiumHandler scoreboard = FindObjectOfType<ScorePodiumHandler>();
            scoreboard.Populate(players);
        }

        private void KillLocalPlayerNetwork()
        {
            if(LocalPlayer != null)
            {
                // Only halts the handler when a local player exists.
                LocalPlayer.NetworkPlayerHandler.HaltNetwork();
            }
        }
        private void SpawnPlane(Vector3 start, Vector3 end)
        {
            GameObject plane = GameObject.Instantiate(m_Plane);
            m_SpawnedPlane = plane.GetComponent<Dropper>();
            // The plane flies from start to end, and a drop request is sent through
            // ClientRequestPlaneDrop.
            m_SpawnedPlane.ClientInit(start, end, this.ClientRequestPlaneDrop);
        }

        private void GivePlacement(byte placement, byte indexOfWinner = byte.MaxValue)
        {
            // The placement is recorded in ResultsStats before it is shown.
            ResultsStats.GameEnded(placement);
            this.ShowPlacement(placement, indexOfWinner);
        }

        public void EndGame(byte indexOfWinner)
        {
            PhotonServerConnector.RetrieveStats = true;
            this.GameEnded = true;
            // A local win gives placement 1 and destroys the network handler component, not the
            // game object. Every other result gives placement 2.
            if (indexOfWinner == this.LocalPlayer.GroupIndex)
            {
                LandLog.Log("Local Player won!");
                this.GivePlacement(1, indexOfWinner);
                if(this.LocalPlayer.NetworkPlayerHandler != null)
                {
                    GameObject.Destroy(this.LocalPlayer.NetworkPlayerHandler);
                }
                return;
            }
            if(this.CurrentGameMode == GameMode.Brawl)
            {
                // In Brawl, a lockout screen still up is removed and its flag cleared.
                if (UILockedOutScreen.IS_ACTIVE)
                {
                    UILockedOutScreen uiScreen = FindObjectOfType<UILockedOutScreen>();
                    if (uiScreen)
                    {
                        GameObject.Destroy(uiScreen.gameObject);
                    }
                    UILockedOutScreen.IS_ACTIVE = false;
                }
            }
            this.GivePlacement(2, indexOfWinner);
        }

        public void ShowDownEvent(string v)
        {
            // Shown with -1, since no kill count applies.
            this.m_OnKillAction.Invoke(v, -1);
        }

        private void ShowPlacement(byte placement, byte indexOfWinner = byte.MaxValue)
        {
            if (this.m_OnShowPlacementAction != null)
            {
                this.m_OnShowPlacementAction.Invoke(placement, indexOfWinner);
            }
            // Marks the leave as the player's own and requests stats after a placement.
            this.DidSelfLeave = true;
            PhotonServerConnector.LastGameServerError = string.Empty;
            PhotonServerConnector.RetrieveStats = true;
        }

        public void Disconnect(bool selfDisconnect = false)
        {
            // Disconnects and loads the menu at once.
            this.DidSelfLeave = selfDisconnect;
            ServerConnector.Instance.Disconnect();
            Landfall.Network.ReloadScene.LoadMenuSceneNow();
        }

        public TABGPlayerClient[] GetTeamMates(bool includeLocalPlayer, bool hard = false)
        {
            // While spectating, the spectated player's team is used and that player counts as the
            // watcher.
            TABGPlayerClient watchingPlayer;
            byte watchedTeam;
            if (this.IsSpectating)
            {
                watchingPlayer = this.m_SpectatingPlayer;
                watchedTeam = this.m_SpectatingPlayer.GroupIndex;
            }
            else
            {
                watchedTeam = LocalPlayer.GroupIndex;
                watchingPlayer = LocalPlayer;
            }
            List<TABGPlayerClient> allPlayerGroup = FindGroup(watchedTeam, true);

            // The watcher is removed when not included. With hard false, it is also removed when
            // alone, so a solo team returns an empty array; a team of 3 returns all 3.
            if (!includeLocalPlayer)
            {
                if (allPlayerGroup.Contains(watchingPlayer))
                {
                    allPlayerGroup.Remove(watchingPlayer);
                }
            }
            else
            {
                if (!hard && allPlayerGroup.Contains(watchingPlayer))
                {
                    if (allPlayerGroup.Count <= 1)
                    {
                        allPlayerGroup.Remove(watchingPlayer);
                    }
                }
            }
            return allPlayerGroup.ToArray();
        }

        private NetworkGun FindWeapon(int index)
        {
            // Returns the first entry with this network index, or null.
            return m_Weapons.Find((w) => w.GunIndex == index);
        }

        private TABGPlayerClient FindPlayer(byte index)
        {
            // Tries alive players first, then dead ones.
            TABGPlayerClient player = FindAlivePlayer(index);
            if (player == null)
            {
                player = this.FindDeadPlayer(index);
            }
            return player;
        }

        private TABGPlayerClient FindAlivePlayer(byte index)
        {
            return m_AlivePlayers.Find((p) => p.PlayerIndex == index);
        }

        private TABGPlayerClient FindDeadPlayer(byte index)
        {
            return this.m_DeadPlayers.Find((p) => p.PlayerIndex == index);
        }

        private List<TABGPlayerClient> FindGroup(byte groupIndex, bool includeDead)
        {
            // Alive members come first. Dead members are appended only when includeDead is true.
            List<TABGPlayerClient> alivePlayers = this.m_AlivePlayers.FindAll((p) => p.GroupIndex == groupIndex);
            List<TABGPlayerClient> deadPlayers = this.m_DeadPlayers.FindAll((p) => p.GroupIndex == groupIndex);
            if (includeDead)
            {
                alivePlayers.AddRange(deadPlayers);
            }
            return alivePlayers;
        }

        private static int ReadLength(BinaryReader reader, int elementSize)
        {
            // Reads an int count and checks it against the bytes left. For example, a count of 3
            // ints needs 12 bytes, so 10 left throws. A negative count also throws.
            int length = reader.ReadInt32();
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            // The product is computed in long, so a very large count cannot overflow past the
            // check.
            if (length < 0 || (long)length * elementSize > remaining)
            {
                throw new EndOfStreamException("Length " + length + " exceeds remaining package data");
            }
            return length;
        }

        private void OnApplicationQuit()
        {
        }

        private void OnDestroy()
        {
            // Ends the anti-cheat session, then disconnects through the same connector.
            Easy_AC_Client.EndSession();
            ServerConnector.Instance.Disconnect();
        }

        #region objectHandling


        /// <summary>
        /// A loot item waiting to be spawned. Index holds the network index and UniqueIdentifier
        /// the loot type; quantity and position are passed to SpawnWeapon as they are.
        /// </summary>
        private struct WeaponStub
        {
            public int Index;
            public int UniqueIdentifier;
            public int Quantity;
            public Vector3 SpawnPosition;
        }
        #endregion
    }
}
