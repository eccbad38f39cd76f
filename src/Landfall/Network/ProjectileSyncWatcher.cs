/*
 * Links a game object to a numeric watcher index registered with the shared server handler, and
 * carries small typed actions for that object over the network. Each Call method packs a payload
 * (a type tag byte, then the values through BinaryWriter) and sends it with
 * ClientRequestProjectileSyncEvent. Each matching DoStuff method invokes the action subscribers
 * for that payload type. A watcher is registered by Start (through InitWithBlessing and the preset
 * index) or by an outside call to Init.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace Landfall.Network
{
	public class ProjectileSyncWatcher : MonoBehaviour
	{
		[SerializeField]
		private int m_PresetWatcherIndex;
		/// <summary>
		/// Gates sending: DoStuff, OnDestroy and RequestAction send only while this is true, though
		/// RequestAction also accepts anyoneCanCall.
		/// </summary>
		public bool m_HasControl;
		public int PresetWatcherIndex => m_PresetWatcherIndex;
		
		public int WatcherIndex { get; private set; }
		[SerializeField]
		private UnityEvent ActionEvent;

		/// <summary>
		/// Static, so every watcher shares one handler, and the first lookup that finds an instance
		/// serves them all.
		/// </summary>
		private static PhotonServerHandler m_ServerHandler;
		private bool m_Inited;

		/// <summary>
		/// Lets RequestAction send without control; DoStuff and OnDestroy ignore this flag.
		/// </summary>
		public bool anyoneCanCall;

		/// <summary>
		/// Subscribers set by other components; each is invoked by the DoStuff receiver with the
		/// same parameter types, and nothing happens if it is null.
		/// </summary>
		public System.Action DoStuffAction;
		public System.Action<bool> DoStuffWithBoolAction;
		public System.Action<int> DoStuffWithIntAction;
		public System.Action<byte> DoStuffWithByteAction;
		public System.Action<byte, bool> DoStuffWithByteBoolAction;
		public System.Action<float> DoStuffWithFloatAction;
		public System.Action<Vector3> DoStuffWithVector3Action;
		public System.Action<Vector3, Vector3> DoStuffWithTwoVector3Action;
		public System.Action<Rigidbody> DoStuffWithRigAction;
		public System.Action<Rigidbody, Vector3> DoStuffWithRigAndVector3Action;

		private void Start()
		{
			// Objects that carry a Curse component derive their index at Start; this runs before
			// InitReferences, and Init looks up the handler on its own.
			if(GetComponent<Curse>())
			{
				InitWithBlessing();
			}
			
			InitReferences();
		}

        public void InitWithBlessing()
        {
			int index = 0;

			if (PhotonServerConnector.IsNetworkMatch)
			{
				// In a network match this needs a NetworkPlayer above this object and a PublicInt
				// on it; e.g. player Index 3 with publicInt 0 gives 10003, and publicInt 2 gives
				// 30003. Outside a network match the index stays 0.
				index = GetComponentInParent<NetworkPlayer>().Index + ((GetComponent<PublicInt>().publicInt + 1) * 10000);
			}

			// The root object must carry HasControl, and its flag becomes this watcher's control.
			HasControl rootControl = transform.root.GetComponent<HasControl>();

			Init(index, rootControl.hasControl);
        }

        private void InitReferences()
		{
			if (m_ServerHandler == null)
			{
				m_ServerHandler = PhotonServerHandler.instance;
			}
			if(m_ServerHandler == null)
			{
				return;
			}
			
			// A preset index of 0 means no preset, so the watcher waits for Init or LocalInit.
			if (m_PresetWatcherIndex != 0)
			{
				PresetInit();
			}
			
		}

		private void PresetInit()
		{
			WatcherIndex = m_PresetWatcherIndex;
			m_HasControl = true;

			m_ServerHandler.AddSyncWatcher(this);
			m_Inited = true;
		}
		
		/// <summary>
		/// Sets index and control only: nothing is registered with the handler and m_Inited stays
		/// false, so a later Init still runs.
		/// </summary>
		public void LocalInit(int index)
		{
			WatcherIndex = index;
			m_HasControl = true;
			
		}

		public void Init(int index, bool control)
		{
			// A second call logs and leaves the existing index and control unchanged.
			if(m_Inited)
			{
				LandLog.Log("SYncWatcher already inited!");
				return;
			}
			WatcherIndex = index;
			m_HasControl = control;

			// A watcher made and inited at once (a spawned pickup) has not started yet, so the
			// handler may still have to be looked up.
			if (m_ServerHandler == null)
			{
				m_ServerHandler = PhotonServerHandler.instance;
			}
			m_ServerHandler.AddSyncWatcher(this);
			m_Inited = true;
		}

		/// <summary>
		/// Sends one request of each payload kind with fixed sample values; both rigidbody calls
		/// pass null and so return before sending.
		/// </summary>
		private void TestFunctions()
		{
			CallDoActionEvent();
			CallDoStuffWithBool(true);
			CallDoStuffWithFloat(5f);
			CallDoStuffWithVector3(new Vector3(1f, 4f, 123f));
			CallDoStuffWithInt(1337);
			CallDoStuffWithRig(null);
			CallDoStuffWithRigAndVector3(null, new Vector3(1,2,3));
		}

		/// <summary>
		/// With networkForce, the serialized UnityEvent fires locally and nothing is sent;
		/// otherwise only a controlling watcher sends an empty payload.
		/// </summary>
		public void DoStuff(bool networkForce = false, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			if (networkForce)
			{
				ActionEvent?.Invoke();
				return;
			}
            if (m_HasControl)
            {
                m_ServerHandler.ClientRequestProjectileSyncEvent(WatcherIndex, removed: false, new byte[0], everyone, includeSelf, isStatic);
            }
        }
		
		public void WriteLog()
		{
			LandLog.LogError($"Stuff was done on projectile: {WatcherIndex} Control: {m_HasControl}");
		}

		/// <summary>
		/// If no handler was ever found, nothing is sent or removed. A controlling watcher sends a
		/// removal event with a null payload to everyone, itself included, and the handler removes
		/// only negative indices here.
		/// </summary>
		private void OnDestroy()
		{
			if(m_ServerHandler == null)
			{
				return;
			}
			
			if(m_HasControl)
			{
				m_ServerHandler.ClientRequestProjectileSyncEvent(WatcherIndex, true, null, true, true, false);
			}
			if(WatcherIndex < 0)
			{
				m_ServerHandler.RemoveSyncWatcher(WatcherIndex);
			}
		}

		private void RequestAction(byte[] addData, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			if (m_HasControl || anyoneCanCall)
			{
				m_ServerHandler.ClientRequestProjectileSyncEvent(WatcherIndex, removed: false, addData, everyone, includeSelf, isStatic);
			}
		}

		public void CallDoActionEvent(bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			// The payload is a single zero byte.
			RequestAction(new byte[1], everyone, includeSelf, isStatic);
		}
		
		public void DoActionEvent()
		{
			DoStuffAction?.Invoke();
		}

		/// <summary>
		/// A one-argument call picks this overload over the one with optional parameters, and it
		/// forwards the same default values.
		/// </summary>
		public void CallDoStuffWithBool(bool syncedBool)
		{
			CallDoStuffWithBool(syncedBool, false, true, false);
		}

		public void CallDoStuffWithBool(bool syncedBool, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			SyncProjectileDataType dataType = SyncProjectileDataType.Bool;
			
			// Two bytes: the Bool tag, then 1 for true or 0 for false.
			byte[] addData = new[] { (byte)dataType, syncedBool ? (byte)1 : (byte)0 };

			RequestAction(addData, everyone, includeSelf, isStatic);
			
		}
		public void DoStuffWithBool(bool syncedBool)
		{
			LandLog.Log("Doing stuff BOOL..." + syncedBool);
			DoStuffWithBoolAction?.Invoke(syncedBool);
		}

		public void CallDoStuffWithInt(int syncedInt, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			LandLog.Log("Calling stuffr weith int: " + syncedInt);
			SyncProjectileDataType dataType = SyncProjectileDataType.Int;

			// 1 tag byte plus 4 bytes of int in little-endian order; e.g. 1337 (0x0539) becomes
			// tag, 0x39, 0x05, 0, 0.
			byte[] bytes = new byte[5];
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)dataType);
					writer.Write(syncedInt);
				}
			}

			RequestAction(bytes, everyone, includeSelf, isStatic);
		}

		public void DoStuffWithInt(int syncedInt)
		{
			LandLog.Log("Doing stuffr with int: " + syncedInt + " INDEX: " + WatcherIndex + " OBJECT NAME: " + gameObject.name);
			if(DoStuffWithIntAction == null)
			{
				LandLog.Log("Doing stuff action is null!");
			}
			DoStuffWithIntAction?.Invoke(syncedInt);
		}
		
		public void DoStuffWithByte(byte syncedByte)
		{
			DoStuffWithByteAction?.Invoke(syncedByte);
		}
		
		public void DoStuffWithByteBool(byte syncedByte, bool syncedBool)
		{
			DoStuffWithByteBoolAction?.Invoke(syncedByte, syncedBool);
		}
		
		public void CallDoStuffWithFloat(float syncedFloat, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			SyncProjectileDataType dataType = SyncProjectileDataType.Float;

			// 1 tag byte plus a 4-byte float.
			byte[] bytes = new byte[5];
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)dataType);
					writer.Write(syncedFloat);
				}
			}

			RequestAction(bytes, everyone, includeSelf, isStatic);
		}
		public void DoStuffWithFloat(float syncedFloat)
		{
			LandLog.Log("Doing stuff FLOAT..." + syncedFloat);
			if (DoStuffWithFloatAction != null)
			{
				DoStuffWithFloatAction.Invoke(syncedFloat);
			}
		}

		public void CallDoStuffWithVector3(Vector3 syncedVector, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			SyncProjectileDataType dataType = SyncProjectileDataType.Vector3;
			// 13 = 1 tag byte + three 4-byte floats.
			byte[] bytes = new byte[13];
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)dataType);
					writer.Write(syncedVector.x);
					writer.Write(syncedVector.y);
					writer.Write(syncedVector.z);
				}
			}

			RequestAction(bytes, everyone, includeSelf, isStatic);
		}
		public void DoStuffWithVector3(Vector3 syncedVector)
		{
			if (DoStuffWithVector3Action != null)
			{
				DoStuffWithVector3Action.Invoke(syncedVector);
			}
		}

		public void CallDoStuffWithTwoVector3(Vector3 syncedVector, Vector3 syncedVector2, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			// Outside a network match the action runs locally at once, with no payload and no
			// control check.
			if(!PhotonServerConnector.IsNetworkMatch)
			{
				DoStuffWithTwoVector3(syncedVector, syncedVector2);
				return;
			}
			SyncProjectileDataType dataType = SyncProjectileDataType.Vector3Vector3;
			// 25 = 1 tag byte + six 4-byte floats.
			byte[] bytes = new byte[25];
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)dataType);
					writer.Write(syncedVector.x);
					writer.Write(syncedVector.y);
					writer.Write(syncedVector.z);
					writer.Write(syncedVector2.x);
					writer.Write(syncedVector2.y);
					writer.Write(syncedVector2.z);
				}
			}

			RequestAction(bytes, everyone, includeSelf, isStatic);
		}
		public void DoStuffWithTwoVector3(Vector3 syncedVector, Vector3 syncedVector2)
		{
			DoStuffWithTwoVector3Action?.Invoke(syncedVector, syncedVector2);
		}

		public void CallDoStuffWithRig(Rigidbody syncedRigidbody, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			SyncProjectileDataType dataType = SyncProjectileDataType.RigidBody;
			// 3 bytes hold the tag, Player and Index, so each must write a single byte; the
			// fixed-size MemoryStream cannot grow and throws if more is written.
			byte[] bytes = new byte[3];
			// A null rigidbody returns silently and nothing is sent.
			if (syncedRigidbody == null)
			{
				return;
			}
			RigidBodyIndex rigidIndex = syncedRigidbody.GetComponent<RigidBodyIndex>();
			if(rigidIndex == null)
			{
				LandLog.LogError("Tyvärr Robin, wigidbody har ingen RIgidBodyIndex");
				return;
			}
			
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)dataType);
					writer.Write(rigidIndex.Player);
					writer.Write(rigidIndex.Index);
				}
			}

			RequestAction(bytes, everyone, includeSelf, isStatic);
		}
		public void DoStuffWithRig(Rigidbody syncedRigidbody)
		{
			DoStuffWithRigAction?.Invoke(syncedRigidbody);
		}

		public void CallDoStuffWithRigAndVector3(Rigidbody syncedRigidbody, Vector3 syncedVector2, bool everyone = false, bool includeSelf = true, bool isStatic = false)
		{
			SyncProjectileDataType dataType = SyncProjectileDataType.RigidBodyVector3;
			// 15 = tag, Player and Index bytes, plus three 4-byte floats.
			byte[] bytes = new byte[15];
			if (syncedRigidbody == null)
			{
				return;
			}
			RigidBodyIndex rigidIndex = syncedRigidbody.GetComponent<RigidBodyIndex>();
			if (rigidIndex == null)
			{
				LandLog.LogError("Tyvärr Robin, wigidbody har ingen RIgidBodyIndex");
				return;
			}
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)dataType);
					writer.Write(rigidIndex.Player);
					writer.Write(rigidIndex.Index);

					writer.Write(syncedVector2.x);
					writer.Write(syncedVector2.y);
					writer.Write(syncedVector2.z);
				}
			}

			RequestAction(bytes, everyone, includeSelf, isStatic);
		}
		public void DoStuffWithRigAndVector3(Rigidbody syncedRigidbody, Vector3 syncedVector2)
		{
			if (DoStuffWithRigAndVector3Action != null)
			{
				DoStuffWithRigAndVector3Action.Invoke(syncedRigidbody, syncedVector2);
			}
		}
	}
}
