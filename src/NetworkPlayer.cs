using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using TMPro;
using UnityEngine;

/// <summary>
/// Ties a TABGPlayerClient to its character. GetControl binds them. The local character is
/// controlled here and, while its network is open, sends its hip position, rotation and movement
/// every SEND_INTERVAL seconds. A remote character follows the position and rotation the server
/// last gave its player, and is told of health, weapons, seats, effects and death as they come.
/// </summary>
public class NetworkPlayer : MonoBehaviour
{
    private const float SEND_INTERVAL = 0.05f;
    private const float FOLLOW_SPEED = 15f;
    private const float JUMP_HEIGHT = 0.5f;
    private const float EXIT_DISTANCE = 1.5f;
    private const float CHAT_TIME = 5f;
    private const float THROW_FORCE = 5f;
    private const float THROW_HEIGHT = 1f;

    public TABGPlayerClient m_Player;
    public Transform m_Head;

    /// <summary>
    /// Hands each package a transmitter of this character sent to its counterpart here.
    /// </summary>
    public System.Action<byte, byte[]> OnTransmittedPackage;

    [SerializeField]
    private TextMeshPro m_ChatBubble;
    [SerializeField]
    private GameObject m_ThrownChatPrefab;

    private PhotonServerHandler m_ServerHandler;
    private Player m_Character;
    private bool m_IsMine;
    private bool m_NetworkOpen;
    private bool m_JumpPending;
    private float m_SendCounter;
    private Vector3 m_ReceivedPosition;
    private bool m_HasReceivedPosition;
    private Seat m_Seat;
    private float m_ChatTime;
    private float m_InputLock;
    private float m_AppliedHealth;
    private Coroutine m_Reviving;
    private readonly List<Curse> m_Curses = new List<Curse>();
    private readonly Curse[] m_Blessings = new Curse[3];

    public int Index => m_Player.PlayerIndex;

    /// <summary>
    /// Binds the character to its player. The local one (isMine) gets control, its camera and an
    /// open network; its body parts and owned objects are numbered for the player.
    /// </summary>
    public void GetControl(PhotonServerHandler serverHandler, bool isMine, TABGPlayerClient player)
    {
        m_ServerHandler = serverHandler;
        m_Player = player;
        m_IsMine = isMine;
        m_NetworkOpen = isMine;
        m_Character = GetComponent<Player>();
        m_Character.Initialize(isMine);
        GetComponent<HasControl>().hasControl = isMine;
        m_Character.m_playerCamera.gameObject.SetActive(isMine);
        m_Head = m_Character.m_head.transform;
        m_ReceivedPosition = player.PlayerPosition;
        RigidBodyIndex[] rigs = GetComponentsInChildren<RigidBodyIndex>();
        for (int i = 0; i < rigs.Length; i++)
        {
            rigs[i].Init(player.PlayerIndex, (byte)i);
        }
        foreach (NetworkOwner owner in GetComponentsInChildren<NetworkOwner>())
        {
            owner.Init(player.PlayerIndex, transform);
        }
        m_AppliedHealth = m_Character.m_playerDeath.health;
        HealthChanged();
    }

    public void LoseControl()
    {
        m_IsMine = false;
        m_NetworkOpen = false;
        GetComponent<HasControl>().hasControl = false;
    }

    public void OpenNetwork()
    {
        m_NetworkOpen = true;
    }

    public void HaltNetwork()
    {
        m_NetworkOpen = false;
    }

    private void Update()
    {
        if (m_Player == null)
        {
            return;
        }
        if (m_ChatTime > 0f)
        {
            m_ChatTime -= Time.deltaTime;
            if (m_ChatTime <= 0f)
            {
                m_ChatBubble.gameObject.SetActive(false);
            }
        }
        if (m_InputLock > 0f)
        {
            m_InputLock -= Time.deltaTime;
            if (m_InputLock <= 0f)
            {
                m_Character.input.enabled = true;
            }
        }
        if (m_Character.m_playerDeath.dead)
        {
            return;
        }
        if (m_Seat != null)
        {
            m_Character.MovePlayer(m_Seat.transform.position);
        }
        if (m_IsMine)
        {
            m_JumpPending |= m_Character.input.enabled && Input.GetKeyDown(TABGInput.PlayerActions.Instance.m_Jump);
            if (m_NetworkOpen)
            {
                TickSend();
            }
            return;
        }
        FollowNetwork();
    }

    /// <summary>
    /// Movement bits: 0 forward, 1 backward, 2 strafe, 3 sprint, 4 crouch, 7 jump.
    /// </summary>
    private void TickSend()
    {
        m_SendCounter += Time.deltaTime;
        if (m_SendCounter < SEND_INTERVAL)
        {
            return;
        }
        m_SendCounter = 0f;
        InputHandler input = m_Character.input;
        bool[] bits = { input.isWalkingForward, input.isWalkingBackward, input.isStrafing, input.isSpringting, input.isCrouching, false, false, m_JumpPending };
        byte movement = 0;
        for (int i = 0; i < bits.Length; i++)
        {
            movement = bits[i] ? movement.SetBit(i) : movement;
        }
        m_JumpPending = false;
        Vector3 position = m_Character.m_hip.transform.position;
        Vector2 rotation = new Vector2(m_Character.yRot.rotation.eulerAngles.x, m_Character.xRot.rotation.eulerAngles.y);
        m_Player.UpdatePosition(position);
        m_Player.UpdateRotation(rotation);
        m_Player.UpdateMovementDirection(input.inputMovementDirection);
        m_Player.UpdateMovementType(movement);
        m_ServerHandler.SendPlayerUpdate(position, rotation, input.inputMovementDirection, movement, m_Player.IsADS);
    }

    /// <summary>
    /// The hip closes in on the last position received (none is followed until one arrives after
    /// GetControl); the turn and aim are taken as they are.
    /// </summary>
    private void FollowNetwork()
    {
        if (m_Player.PlayerPosition != m_ReceivedPosition)
        {
            m_ReceivedPosition = m_Player.PlayerPosition;
            m_HasReceivedPosition = true;
        }
        if (m_HasReceivedPosition && m_Seat == null)
        {
            m_Character.MovePlayer(Vector3.Lerp(m_Character.m_hip.transform.position, m_ReceivedPosition, Time.deltaTime * FOLLOW_SPEED));
        }
        Vector2 rotation = m_Player.PlayerRotation;
        m_Character.xRot.rotation = Quaternion.Euler(new Vector3(0f, rotation.y, 0f));
        m_Character.yRot.rotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y, 0f));
    }

    public void NetworkJump()
    {
        m_Character.MovePlayer(Vector3.up * JUMP_HEIGHT, true);
    }

    /// <summary>
    /// Puts the change in the player's health since the last one on the body, so damage the body
    /// took locally (the ring's) stays.
    /// </summary>
    public void HealthChanged()
    {
        m_Character.m_playerDeath.health += m_Player.Health - m_AppliedHealth;
        m_AppliedHealth = m_Player.Health;
    }

    /// <summary>
    /// The damage is already in the player's health. At zero, a player with a teammate still
    /// standing goes down; one without waits for the server's death message.
    /// </summary>
    public void WasDamaged(Vector3 direction)
    {
        if (m_Player.Health <= 0f && !m_Player.IsDowned && !m_Player.IsDead && HasStandingTeamMate())
        {
            m_Player.Down();
        }
        HealthChanged();
    }

    private bool HasStandingTeamMate()
    {
        foreach (TABGPlayerClient other in m_ServerHandler.Players)
        {
            if (other != m_Player && other.GroupIndex == m_Player.GroupIndex && !other.IsDowned)
            {
                return true;
            }
        }
        return false;
    }

    public void WasHealed()
    {
        HealthChanged();
    }

    public void StartRegHealth()
    {
        LandLog.Log(m_Player.PlayerName + " starts regenerating health");
    }

    /// <summary>
    /// The character leaves its seat, stops sending and loses control; its body dies once.
    /// </summary>
    public void Die()
    {
        CancelReviving();
        m_Seat = null;
        LoseControl();
        PlayerDeath death = m_Character.m_playerDeath;
        death.TakeDamage(death.health);
    }

    public void StartBeingRevived(byte reviveTime)
    {
        LandLog.Log(m_Player.PlayerName + " is being revived for " + reviveTime + " seconds");
    }

    public void StopBeingRevived()
    {
        LandLog.Log(m_Player.PlayerName + " is no longer being revived");
    }

    public void GetRevived()
    {
        HealthChanged();
    }

    /// <summary>
    /// The local player revives a downed teammate: after reviveTime seconds it tells the server
    /// the revive is done, unless the revive ends first.
    /// </summary>
    public void StartReviving(TABGPlayerClient downedPlayer, byte reviveTime)
    {
        CancelReviving();
        m_Reviving = StartCoroutine(Revive(downedPlayer, reviveTime));
    }

    private IEnumerator Revive(TABGPlayerClient downedPlayer, float reviveTime)
    {
        yield return new WaitForSeconds(reviveTime);
        m_Reviving = null;
        m_ServerHandler.FinishedReviving(downedPlayer.PlayerIndex);
    }

    public void FinishedReviving(TABGPlayerClient revivedPlayer)
    {
        CancelReviving();
    }

    private void CancelReviving()
    {
        if (m_Reviving != null)
        {
            StopCoroutine(m_Reviving);
            m_Reviving = null;
        }
    }

    public void StartSpectating()
    {
        m_Character.m_playerCamera.gameObject.SetActive(true);
    }

    public void StopSpectating()
    {
        m_Character.m_playerCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// GetIn puts the car where the server has it and the character in the seat, which it follows
    /// from then on; GetOut lets it out beside the seat, on its right.
    /// </summary>
    public void Sit(Seat seat, SeatAction action, Vector3 carPosition, Quaternion carRotation)
    {
        if (action == SeatAction.GetOut)
        {
            m_Seat = null;
            m_Character.MovePlayer(seat.transform.position + seat.transform.right * EXIT_DISTANCE);
            return;
        }
        Car car = seat.GetComponentInParent<Car>();
        car.mainRig.position = carPosition;
        car.mainRig.rotation = carRotation;
        m_Seat = seat;
        m_Character.MovePlayer(seat.transform.position);
    }

    /// <summary>
    /// The defuser faces the bomb and cannot move until the defuse stops or its time is up.
    /// </summary>
    public void StartDefuseBomb(Transform bomb, float duration)
    {
        m_Character.LookAt(bomb.position, true);
        LockInput(duration);
    }

    public void StopDefuseBomb()
    {
        m_InputLock = 0f;
        m_Character.input.enabled = true;
    }

    private void LockInput(float seconds)
    {
        m_InputLock = Mathf.Max(m_InputLock, seconds);
        m_Character.input.enabled = false;
    }

    /// <summary>
    /// Skydiving puts the character in the air; a tase stuns it for strength seconds.
    /// </summary>
    public void AddEffect(WeaponEffect effect, float strength, Vector3 direction)
    {
        if (effect == WeaponEffect.Skydiving)
        {
            GetComponent<Skydiving>().NetworkLaunch(Vector3.zero);
            return;
        }
        LockInput(strength);
    }

    public void AddMiscEffect(PlayerEffectType effect, float amount, float duration, TABGPlayerClient sender)
    {
        LandLog.Log(m_Player.PlayerName + " gets " + effect + " (" + amount + " for " + duration + " s) from " + sender?.PlayerName);
    }

    public void AddMiscEffectVector3(PlayerEffectType effect, Vector3 value, TABGPlayerClient sender)
    {
        LandLog.Log(m_Player.PlayerName + " gets " + effect + " " + value + " from " + sender?.PlayerName);
    }

    public void UpdatePlayerState()
    {
        if (m_Player.PlayerState != TABGPlayerState.None)
        {
            LandLog.Log(m_Player.PlayerName + " is " + m_Player.PlayerState);
        }
    }

    public void ChangeGear(int[] gear)
    {
        m_Player.AssignGearData(gear);
        CharacterGearHandler gearHandler = GetComponent<CharacterGearHandler>();
        gearHandler.RemoveAllGear();
        gearHandler.AttachGear(gear);
    }

    /// <summary>
    /// Equips the five weapon slots and the throwable slot with the given loot indices (one the
    /// database lacks, such as -1, empties the slot) and takes slot slotFlag, an EquipSlots value,
    /// in hand. Attachments are the weapons' own business.
    /// </summary>
    public void ChangeWeapons(short w1, short w2, short w3, short w4, short w5, int throwable, byte slotFlag, short[] attachments)
    {
        int[] items = { w1, w2, w3, w4, w5, throwable };
        Inventory inventory = m_Character.m_inventory;
        for (int i = 0; i < items.Length; i++)
        {
            Pickup.EquipSlots slot = Pickup.EquipSlots.Slot1 + i;
            inventory.Equipped.TryGetValue(slot, out Pickup held);
            if (held != null && held.m_itemIndex == items[i])
            {
                continue;
            }
            if (held != null)
            {
                inventory.RemoveItem(held.m_itemIndex, held.m_quanitity, slot);
            }
            if (LootDatabase.Instance.HasDataEntry(items[i]))
            {
                inventory.Equip(slot, Instantiate(LootDatabase.Instance.GetDataEntry(items[i]).prefab).GetComponent<Pickup>());
            }
        }
        m_Character.m_weaponHandler.CurrentWeapon = (Pickup.EquipSlots)slotFlag;
        UpdateWeaponType();
    }

    public void PickupWeapon(Pickup pickup, int slot)
    {
        m_Character.m_interactionHandler.PickUp(pickup, true, (Pickup.EquipSlots)slot, InteractionHandler.PickupMode.Full);
        UpdateWeaponType();
    }

    private void UpdateWeaponType()
    {
        m_Character.m_inventory.Equipped.TryGetValue(m_Character.m_weaponHandler.CurrentWeapon, out Pickup inHand);
        m_Player.ChangeWeaponType(inHand != null ? inHand.m_itemIndex : int.MaxValue);
    }

    /// <summary>
    /// The thrown item appears at the position, facing the rotation, and flies off along it;
    /// dropOnly lays it there instead.
    /// </summary>
    public Pickup ThrowItem(int itemIdentifier, int networkIndex, int quantity, Vector3 position, Vector3 rotation, bool dropOnly)
    {
        GameObject item = Instantiate(LootDatabase.Instance.GetDataEntry(itemIdentifier).prefab, position, Quaternion.Euler(rotation));
        Pickup pickup = item.GetComponent<Pickup>();
        pickup.m_quanitity = quantity;
        pickup.InitNetworkIndex(networkIndex);
        if (!dropOnly)
        {
            Throw(item);
        }
        return pickup;
    }

    /// <summary>
    /// A thrown chat message: the named parrot carrying the text, thrown from the position the
    /// way the pitch and yaw point.
    /// </summary>
    public void ThrowChatMessage(Vector3 position, Vector2 rotation, string text, string parrotName)
    {
        GameObject thrown = Instantiate(m_ThrownChatPrefab, position, Quaternion.Euler(new Vector3(rotation.x, rotation.y, 0f)));
        thrown.name = parrotName;
        thrown.GetComponentInChildren<TextMeshPro>().text = text;
        Throw(thrown);
    }

    private void Throw(GameObject thrown)
    {
        TrejectoryCalculator trajectory = thrown.AddComponent<TrejectoryCalculator>();
        trajectory.forwardForce = THROW_FORCE;
        trajectory.upForce = THROW_HEIGHT;
        trajectory.mask = m_Character.m_interactionHandler.m_throwingMask;
    }

    public void ShowChatMessage(string message)
    {
        m_ChatBubble.text = message;
        m_ChatBubble.gameObject.SetActive(true);
        m_ChatTime = CHAT_TIME;
    }

    /// <summary>
    /// Shows the words; the voice and pitch are the sound's.
    /// </summary>
    public void HandleCatchPhrase(string[] words, string voice, float pitch)
    {
        ShowChatMessage(string.Join(" ", words));
    }

    public void RecieveTransmittedPackage(byte transmitterIndex, byte[] data)
    {
        OnTransmittedPackage?.Invoke(transmitterIndex, data);
    }

    /// <summary>
    /// A curse is an object under the character, made from the database's curse.
    /// </summary>
    public void AddCurse(byte curseIndex, bool fromServer)
    {
        m_Curses.Add(Instantiate(CurseDatabase.Instance.GetCurseDataEntry(curseIndex).curse, transform));
    }

    public void RemoveCurse(Curse curse)
    {
        Curse carried = m_Curses.Find((Curse c) => c.curseName == curse.curseName);
        if (carried != null)
        {
            m_Curses.Remove(carried);
            Destroy(carried.gameObject);
        }
    }

    /// <summary>
    /// Replaces the three blessing objects under the character; a null blessing leaves its slot
    /// empty. Each knows its slot through its PublicInt.
    /// </summary>
    public void ReplaceBlessings(Curse first, Curse second, Curse third)
    {
        Curse[] blessings = { first, second, third };
        for (int i = 0; i < blessings.Length; i++)
        {
            if (m_Blessings[i] != null)
            {
                Destroy(m_Blessings[i].gameObject);
            }
            m_Blessings[i] = blessings[i] != null ? Instantiate(blessings[i], transform) : null;
            PublicInt slot = m_Blessings[i] != null ? m_Blessings[i].GetComponent<PublicInt>() : null;
            if (slot != null)
            {
                slot.publicInt = i;
            }
        }
    }

    public void UpdateFireState(FiringMode mode, ShootDirectionWrapper shot)
    {
        m_Character.networkShootAction?.Invoke(new ProjectileHit[0], shot, m_Player.WeaponType);
    }

    public Rigidbody GetRigidBody(byte rigIndex)
    {
        foreach (RigidBodyIndex rig in GetComponentsInChildren<RigidBodyIndex>())
        {
            if (rig.Index == rigIndex)
            {
                return rig.GetComponent<Rigidbody>();
            }
        }
        return null;
    }

    /// <summary>
    /// The push is the physics engine's to carry out; it is reported here.
    /// </summary>
    public void Addforce(byte rigIndex, Vector3 force, byte forceMode)
    {
        LandLog.Log(m_Player.PlayerName + " rig " + GetRigidBody(rigIndex)?.name + " pushed by " + force + " (mode " + forceMode + ")");
    }
}
