using System;
using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using Landfall.TABG.UI;
using Sirenix.Serialization;
using TABG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Central hub for a character: caches its body parts and helpers, tracks stat mods, and holds the
/// static local and spectated player references.
/// </summary>
public class Player : MonoBehaviour
{
	[HideInInspector]
	public BlessingsMenu BlessingMenu { get; private set; }
	public bool neverLand;
	public bool isLookingDown;
	public bool isSimplified;
	/// <summary>
	/// Setting this to true also clears the current weapon slot, so holstering happens at once
	/// rather than on the next weapon update.
	/// </summary>
	public bool ForceHolster
	{
		get
		{
			return this.m_forceHolster;
		}
		set
		{
			if (value)
			{
				this.m_weaponHandler.CurrentWeapon = Pickup.EquipSlots.None;
			}
			this.m_forceHolster = value;
		}
	}
	

	public CharacterStatMods stats;
	public static Player spectatingPlayer;
	public static Player localPlayer;

	public Inventory m_inventory;

	private List<SavedFloat> savedFloats = new List<SavedFloat>();

	public AnimationHandler anim;
	public Transform playerDir;
	public Transform xRot;
	public Transform yRot;
	[HideInInspector]
	public Holding m_holding;
	[HideInInspector]
	public GroundPickup m_groundPickup;
	[HideInInspector]
	public static bool usingInterface;
	public Material redMat;

	[HideInInspector]
	public Sitting m_sitting;
	[HideInInspector]
	public InteractionHandler m_interactionHandler;
	[HideInInspector]
	public PlayerCamera m_playerCamera;
	[HideInInspector]
	public HasControl m_hasControl;
	[HideInInspector]
	public Torso m_torso;
	[HideInInspector]
	public StandingDataHandler standingData;
	[HideInInspector]
	public Healing m_healing;
	[HideInInspector]
	public CharacterGearHandler m_characterGearHandler;
	[HideInInspector]
	public WeaponDebugger m_weaponDebugger;
	[HideInInspector]
	public WeaponHandler m_weaponHandler;
	[HideInInspector]
	public HandRight m_rightHand;
	[HideInInspector]
	public Head m_head;
	[HideInInspector]
	public FMODUnity.StudioListener m_studioListener;
	[SerializeField]
	private GameObject m_SpawnedInventory;
	[HideInInspector]
	public PlayerEffects playerEffects;
	[HideInInspector]
	public PlayerDeath m_playerDeath;
	[HideInInspector]
	public Resurection m_resurection;
	[HideInInspector]
	public AltarReviveHandler m_altarSummon;
	[HideInInspector]
	public CameraMovement m_cameraMovement;
	[HideInInspector]
	public RigidbodyHolder rigHolder;
	[HideInInspector]
	public CurseHandler curseHandler;

	[SerializeField]
	public Player2dSFX m_player2dSFX;

	bool m_forceHolster;

	public Damagable bodyDamagable;
	public Damagable headDamagable;

	/// <summary>
	/// Aims from the head: xRot always gets the flattened (y = 0) direction, yRot gets the full one
	/// unless ignoreY is set. A lerpSpeed of zero snaps instead of blending.
	/// </summary>
	internal void LookAt(Vector3 position, bool ignoreY = false, float lerpSpeed = 0f)
	{
		Vector3 lookAt = position - this.m_head.transform.position;
		Vector3 flatLookAt = lookAt;
		flatLookAt.y = 0f;
		if (ignoreY)
		{
			lookAt = flatLookAt;
		}
		if (lerpSpeed != 0f)
		{
			this.xRot.rotation = Quaternion.Lerp(this.xRot.rotation, Quaternion.LookRotation(flatLookAt), lerpSpeed);
			this.yRot.rotation = Quaternion.Lerp(this.yRot.rotation, Quaternion.LookRotation(lookAt), lerpSpeed);
			return;
		}
		this.xRot.rotation = Quaternion.LookRotation(flatLookAt);
		this.yRot.rotation = Quaternion.LookRotation(lookAt);
	}

	public Torso Torso
	{
		get
		{
			return this.m_torso;
		}
	}

	/// <summary>
	/// Searches the children on every access; inside the class, use the cached m_hip where
	/// possible.
	/// </summary>
	public Hip Hip
	{
		get
		{
			return this.transform.GetComponentInChildren<Hip>();
		}
	}

	[HideInInspector]
	public Hip m_hip;

	public Action<GameObject> ThrowGrenadeAction;

	public Action<ProjectileHit[], Gun, int> ShootProjectilesAction;
	public Action<ProjectileHit[], ShootDirectionWrapper, int> networkShootAction;
	public Action<ProjectileHit, GameObject> SpawnProjectileFromGunAction;
	public Action<ProjectileHit, Gun> SpawnProjectileAction;
	public Action<GameObject> ShootAction;

	[SerializeField]
	private GameObject m_inventoryPrefab;

	private Transform m_playerModel;

	private UICharacterCamera m_characterCamera;

	public bool isFriendly = true;

	/// <summary>
	/// Outside network matches and boss fights, Initialize runs here with the local flag taken from
	/// HasControl. Otherwise Initialize is left to other code, and only the weapon debugger is
	/// disabled.
	/// </summary>
	private void Awake()
	{
		HasControl control = base.GetComponent<HasControl>();
		if (!PhotonServerConnector.IsNetworkMatch && !BossFightHandler.IN_BOSS_FIGHT)
		{
			if (control.hasControl)
				Initialize(true);
			else
				Initialize(false);
		}
		else
		{
			this.m_weaponDebugger = base.GetComponent<WeaponDebugger>();
			if (this.m_weaponDebugger)
				this.m_weaponDebugger.enabled = false;
		}

		// The inventory is created after Initialize, so nothing reached from Initialize can use
		// m_inventory yet.
		this.m_inventory = new Inventory();
		this.input = base.GetComponent<InputHandler>();
		this.standingData = base.GetComponent<StandingDataHandler>();
		this.m_inventory.Initialize(this);
		this.anim = base.GetComponent<AnimationHandler>();
		this.xRot = base.transform.GetComponentInChildren<RotateByMouseInput>().transform;
		this.yRot = base.transform.GetComponentInChildren<MouseYLook>().transform;
		this.playerDir = this.xRot.transform;
	}

	/// <summary>
	/// newPos is normally a target for the hip, not the root. A hip at (0,1,0) with newPos (5,1,0)
	/// shifts the root by (5,0,0). With posIsDelta, newPos is added as is.
	/// </summary>
	public void MovePlayer(Vector3 newPos, bool posIsDelta = false)
	{
		Vector3 centerPos = this.Hip.transform.position;
		Vector3 movePlayer = newPos - centerPos;
		if (posIsDelta)
		{
			movePlayer = newPos;
		}
		this.transform.position += movePlayer;
		// Resets each anti-tunnelling helper so the teleport is not treated as movement through
		// geometry.
		foreach (MakeSureIDontGoThroughThings item in transform.GetComponentsInChildren<MakeSureIDontGoThroughThings>())
		{
			item.ResetMe();
		}
	}

	/// <summary>
	/// Must run before anything uses the cached references. m_playerCamera and m_head must exist,
	/// because they are dereferenced without a check.
	/// </summary>
	public void Initialize( bool local )
	{
		skyDiving = GetComponent<Skydiving>();
		this.playerEffects = base.GetComponentInChildren<PlayerEffects>();
		this.m_sitting = base.GetComponent<Sitting>();
		this.m_interactionHandler = base.GetComponent<InteractionHandler>();
		this.m_playerModel = base.transform.FindChildRecursively( "TabsUnit" );
		this.m_playerCamera = base.transform.GetComponentInChildren<PlayerCamera>(true);
		this.m_hasControl = base.transform.GetComponent<HasControl>();
		this.m_torso = base.transform.GetComponentInChildren<Torso>();
		this.m_hip = base.transform.GetComponentInChildren<Hip>();
		footLeft = base.transform.GetComponentInChildren<FootLeft>();
		footRight = base.transform.GetComponentInChildren<FootRight>();
		this.m_holding = base.GetComponent<Holding>();
		this.m_weaponDebugger = base.GetComponent<WeaponDebugger>();
		this.m_weaponHandler = base.GetComponent<WeaponHandler>();
		this.m_healing = base.GetComponent<Healing>();
		this.m_characterGearHandler = base.GetComponent<CharacterGearHandler>();
		this.m_rightHand = GetComponentInChildren<HandRight>();
		this.m_head = GetComponentInChildren<Head>();
		this.m_playerDeath = GetComponent<PlayerDeath>();
		this.curseHandler = GetComponent<CurseHandler>();
		this.m_studioListener = this.m_playerCamera.GetComponent<FMODUnity.StudioListener>();
		this.m_player2dSFX = GetComponentInChildren<Player2dSFX>();
		this.m_resurection = GetComponent<Resurection>();
		this.m_altarSummon = base.GetComponent<AltarReviveHandler>();		
		this.m_cameraMovement = GetComponentInChildren<CameraMovement>();
		BlessingMenu = GetComponentInChildren<BlessingsMenu>();
		vehicleFollower = GetComponentInChildren<VehicleFollower>();
		rigHolder = GetComponent<RigidbodyHolder>();
		// Only the local player's camera listens for FMOD audio, so there is a single listener per
		// client.
		this.m_studioListener.enabled = local;
		if (local)
		{
			Player.localPlayer = this;
			// The local player's head and model go on layer 13.
			this.m_head.gameObject.SetLayerRecursively(13);
			this.m_playerModel.gameObject.layer = 13;
			this.m_characterCamera = base.GetComponentInChildren<UICharacterCamera>();
			this.m_characterCamera.Initialize();

			// The main menu gets no inventory UI. Elsewhere the UI is created once and then
			// rebound to each new local player.
			if (SceneManager.GetActiveScene().name != "MainMenu")
			{
				if (InventoryUI.instance == null)
				{
					GameObject.Instantiate<GameObject>(this.m_inventoryPrefab);
				}
				else
				{
					InventoryUI.SetNewPlayer(this);
				}
			}
		}
		
	}

	private void Start()
	{
		GlobalInstance<GangstaModeHandler>.Instance.RegisterNewPlayer(this);
		
		// The local player gets both spawn callbacks, while other players get only the general
		// one.
		if(Player.localPlayer == this)
			GM_SpawnPlayerAction.instance?.SpawnLocalPlayer(gameObject);
		
		GM_SpawnPlayerAction.instance?.SpawnPlayer(gameObject);
	}

	public void LockPlayer() {
		AssignAllStreamers assign = FindObjectOfType<AssignAllStreamers>();
		// Only when a streamer assigner exists: the hip is attached to it, and the torso is frozen
		// and gravity turned off.
		if ( assign ) {
			assign.AssignToStreamer( m_hip.transform );
			Torso.GetComponent<Rigidbody>().isKinematic = true;
			transform.root.GetComponent<Gravity>().enabled = false;
		}
	}

	private void OnDestroy()
	{
		if(GlobalInstance<GangstaModeHandler>.HasInstance)
			GlobalInstance<GangstaModeHandler>.Instance.UnregisterPlayer(this);
		
		if (this.m_SpawnedInventory != null)
		{
			UnityEngine.Object.Destroy(this.m_SpawnedInventory);
		}
	}

	/// <summary>
	/// Linear search by name. The first match wins, and defaultValue is returned if no entry has
	/// been saved.
	/// </summary>
	internal float LoadFloat( string floatName, float defaultValue ) {
		for (int i = 0; i < this.savedFloats.Count; i++)
		{
			if (this.savedFloats[i].floatName == floatName)
			{
				return this.savedFloats[i].value;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// Outside a network match this always returns the local player, whatever is asked. In a match
	/// it returns null when there is no owner or owner root.
	/// </summary>
	internal static Player GetNetWorkOwner( GameObject objectAsking )
	{
		if ( !PhotonServerConnector.IsNetworkMatch )
		{
			return localPlayer;
		}

		NetworkOwner networkOwner = objectAsking.GetComponent<NetworkOwner>();

		if ( networkOwner == null || networkOwner.OwnerRoot() == null )
		{
			return null;
		}

		return networkOwner.OwnerRoot().GetComponent<Player>();
	}

	/// <summary>
	/// Stat mods are summed, so removing the same mods later undoes them. Rigs are rescaled only
	/// when health or size actually changes.
	/// </summary>
	internal void ChangeStats( CharacterStatMods statMods, bool add, bool changeSize = true ) {
		if (add)
			stats += statMods;
		else
			stats -= statMods;

		if (statMods.healthAdd != 0 || statMods.sizeMultiplier != 1)
		{
			if (changeSize)
			{
				GetComponentInChildren<RigidbodyToggler>().ScaleRigs(GetRigScale());
			}
		}

		// Knockback falls off inversely with health: a Health() of 2 halves it. A Health() of zero
		// would divide by zero.
		stats.selfKnockbackMultiplier = 1 / stats.Health();
	}

	internal void StatsChanged()
	{
		GetComponentInChildren<RigidbodyToggler>().ScaleRigs(GetRigScale());
		stats.selfKnockbackMultiplier = 1 / stats.Health();
	}

	/// <summary>
	/// Scale grows more slowly than health. With Health() 4 and size 1: 4^0.7 ≈ 2.64, (2.64 - 1) ×
	/// 0.5 = 0.82, giving 1.82.
	/// </summary>
	private float GetRigScale()
	{
		float modifier = Mathf.Pow(stats.Health(), 0.7f)-1;
		modifier *= 0.5f;
		return (1 + modifier)*stats.sizeMultiplier;
	}

	internal void DontAttackFor(float duration)
	{
		cantAttackFor = duration;
	}

	public void SetCameraBlur(bool state)
	{
		m_playerCamera.GetComponent<Blur>().enabled = state;
	}

	/// <summary>
	/// Overwrites the existing entry with the same name, otherwise appends one, so names stay
	/// unique.
	/// </summary>
	internal void SaveFloat( string floatName, float valueToSave )
	{
		for (int i = 0; i < this.savedFloats.Count; i++)
		{
			if (this.savedFloats[i].floatName == floatName)
			{
				this.savedFloats[i].value = valueToSave;
				return;
			}
		}
		this.savedFloats.Add(new SavedFloat(floatName, valueToSave));
	}

	/// <summary>
	/// True while any menu, map, shop or healing minigame is open; callers use this to suppress
	/// gameplay input.
	/// </summary>
	static public bool IsInterface()
	{
		if (Player.usingInterface)
		{
			return true;
		}
		if (MapHandler.isMiniMap)
		{
			return true;
		}
		if ( BlessingsMenu.IsOpen ) {
			return true;
		}
		if ( CA_BuyMenu.IsOpen ) {
			return true;
		}
		if ( Minigame_Healing.isHealing ) {
			return true;
		}
		return false;
	}

	private void Update()
	{
		if (cantAttackFor>0)
		{
			cantAttackFor -= Time.deltaTime;
		}
	}

	private void LateUpdate()
	{
		// Developer key for the local player: spawns every blessing at the left foot. The locals
		// read from each entry are not used further.
		if (Input.GetKeyDown(KeyCode.B) && this == localPlayer)
		{
			for (int i = 0; i < CurseDatabase.Instance.BlessingCount; i++)
			{
				var blessing = CurseDatabase.Instance.GetBlessingDataEntry(i);
				string description = blessing.curse.curseName;
				CurseList rarity = blessing.curse.rarity;
				List<StatDescription> stats = blessing.curse.statDescriptions;
				GameObject.Instantiate(blessing.curse, localPlayer.footLeft.transform.position, Quaternion.identity, null);
			}
		}
		// Spawns every vehicle in a row, 3 units apart, starting 4 units to the right of the hip
		// (Vector3.left × -4). Errors are logged so the frame continues.
		if (Input.GetKeyDown(KeyCode.C) && this == localPlayer)
		{
			var offset = -4f;
			try
			{
				foreach (var car in CarDatabase.Instance.items)
				{
					Debug.Log(car.Value.prefab.name);
					GameObject.Instantiate(car.Value.prefab,
						this.Hip.transform.position + Vector3.left * offset,
						Quaternion.identity, null);
					offset += 3;
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}
		if (Input.GetKeyDown(KeyCode.T) && this == localPlayer)
		{
			try
			{
				// The coroutine is started by name, so renaming SpawnItems breaks this silently.
				StartCoroutine("SpawnItems");
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
		}


		// Non-local models are turned to face directly away from the local player, once there is
		// one.
		if (this != Player.localPlayer && Player.localPlayer != null)
			m_playerModel.transform.rotation = Quaternion.Lerp(m_playerModel.transform.rotation, Quaternion.LookRotation(this.transform.position - Player.localPlayer.transform.position), 0.3f);

		// Creates a 50×50 floor one unit below the hip. Instantiate then copies it, so two
		// platforms appear.
		if(Input.GetKeyDown(KeyCode.P) && this == localPlayer)
		{
			GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Cube);
			plane.transform.position = this.m_hip.transform.position - Vector3.up;
			plane.transform.localScale = new Vector3(50, 0.2f, 50);
			plane.AddComponent<BoxCollider>();
			Instantiate(plane);
		}
	}

    /// <summary>
    /// Yields one frame after every 20 items, so spawning the whole loot table does not stall a
    /// single frame.
    /// </summary>
    public IEnumerator SpawnItems()
	{
		int spawned = 0;
		foreach (var loot in LootDatabase.Instance.items)
		{
			GameObject.Instantiate(loot.Value.prefab,
				this.m_hip.transform.position,
				Quaternion.identity, null);
			spawned++;
			if (spawned % 20 == 0)
			{
				yield return null;
			}		
		}
	}

	public InputHandler input;
	public Skydiving skyDiving;
	[HideInInspector]
	public FootRight footRight;
	[HideInInspector]
	public FootLeft footLeft;
	internal VehicleFollower vehicleFollower;
	internal bool registeredRingMaterials;
	public float cantAttackFor;
}
