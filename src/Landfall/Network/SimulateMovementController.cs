/*
 * Samples the local player's input and pose at a jittered interval and writes them into a static
 * client record, mirroring what a server would receive from that client. Awake builds the record,
 * binds it to the scene's NetworkPlayer and caches the hip, look transforms and input handler.
 * Update accumulates frame time and, once the interval elapses, SendUpdates packs the movement
 * flags into one byte and stores direction, flags, offset position and rotation on LocalPlayer.
 */
using Landfall.TABG.Gameplay;
using Landfall.TABG.Inventory;
using UnityEngine;
using UnityEngine.Assertions;

namespace Landfall.Network
{
    /// <summary>
    /// This script will NEVER run on Dedicated Server.
    /// It is a way to simulate what the server will receive from a specific client.
    /// So the dedicated server can get input from the player
    ///
    /// A player preform complex actions. This is where we send those actions
    /// </summary>
    public class SimulateMovementController : MonoBehaviour
    {
        private readonly int MSG_PER_SECOND = 10;
        private float m_SendRate;
        private float m_Counter;

        private Vector3 m_Offset = new Vector3(5f, 0f, 5f);
        private Transform m_Hip;
        private Transform m_Yrot;
        private Transform m_Xrot;
        private InputHandler m_InputHandler;

        /// <summary>
        /// Static, so each instance's Awake replaces the record that other code reads.
        /// </summary>
        public static TABGPlayerClient LocalPlayer
        {
            get;
            private set;
        }

        private void Awake()
        {
            // With 10 messages per second the base interval is 0.1 seconds.
            m_SendRate = 1f / MSG_PER_SECOND;
            LocalPlayer = new TABGPlayerClient("Testing", 0, 0, false, 0);
            // Takes the first NetworkPlayer found in the scene, which need not be one under this
            // object.
            LocalPlayer.UpdateObject(FindObjectOfType<NetworkPlayer>().gameObject);
            InitReferences();
        }

        private void InitReferences()
        {
            // Each lookup expects the component to exist; a missing one makes the .transform
            // access throw.
            m_Hip = GetComponentInChildren<Hip>().transform;
            m_Yrot = GetComponentInChildren<global::TABG.MouseYLook>().transform;
            m_Xrot = GetComponentInChildren<global::TABG.RotateByMouseInput>().transform;
            m_InputHandler = GetComponent<InputHandler>();
        }

        private void Update()
        {
            TickSendCounter();
        }

        private void TickSendCounter()
        {
            m_Counter += Time.deltaTime;

            if (m_Counter >= m_SendRate)
            {
                ResetCounter();
                SendUpdates();
            }
        }

        private void ResetCounter()
        {
            // After a reset the counter starts between minus twice the interval and zero, so with
            // 0.1 seconds the next send comes 0.1 to 0.3 seconds later.
            m_Counter = 0f;
            // Add variance
            m_Counter -= UnityEngine.Random.Range(0f, m_SendRate * 2f);
        }

        private void SendUpdates()
        {
            // Movement dir
            var dir = m_InputHandler.inputMovementDirection;

            // Each active input flag sets its own bit through SetBit, positions 0 to 4 in the
            // order forward, backward, strafe, sprint, crouch; several can be set together.
            byte movementType = 0;

            if (m_InputHandler.isWalkingForward)
            {
                movementType = movementType.SetBit(0);
                LandLog.Log("isWalkingForward");
            }

            if (m_InputHandler.isWalkingBackward)
            {
                movementType = movementType.SetBit(1);
                LandLog.Log("isWalkingBackward");
            }

            if (m_InputHandler.isStrafing)
            {
                movementType = movementType.SetBit(2);
                LandLog.Log("isStrafing");
            }

            if (m_InputHandler.isSpringting)
            {
                movementType = movementType.SetBit(3);
                LandLog.Log("isSpringting");
            }

            if (m_InputHandler.isCrouching)
            {
                movementType = movementType.SetBit(4);
                LandLog.Log("isCrouching");
            }

            LocalPlayer.UpdateMovementDirection(dir);
            LocalPlayer.UpdateMovementType(movementType);

            // The reported position is the hip shifted by m_Offset, not the hip itself.
            LocalPlayer.UpdatePosition(m_Hip.position + m_Offset);
            // The rotation pairs the local x euler angle of the MouseYLook transform with the
            // local y euler angle of the RotateByMouseInput transform.
            LocalPlayer.UpdateRotation(new Vector2(m_Yrot.localRotation.eulerAngles.x, m_Xrot.localRotation.eulerAngles.y));
        }
    }

}
