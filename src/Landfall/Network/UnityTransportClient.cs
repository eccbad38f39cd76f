/*
 * Carries a client's game messages to a server over Unity Transport, either to a direct IPv4
 * address or through a Unity Relay join code. The same file holds serializable battle-pass
 * progress and static end-of-match results. Connect and ConnectViaRelay both end in Join, which
 * builds a driver with a reliable fragmenting pipeline and an unreliable sequenced one, then
 * starts connecting. Update must be called regularly: it pumps the driver, answers the Connect
 * event with the connector's init request and hands each data message to the connector. Messages
 * both ways are framed as a ushort length followed by the bytes, and outgoing ones carry the event
 * code in their first byte. ResultsStats expects GameStarted first, then AddKill or AddDeath
 * during the match, then GameEnded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Networking.Transport.Relay;
using Unity.Services.Core;
using Unity.Networking.Transport;
using Unity.Networking.Transport.Utilities;
using Unity.Collections;
using Unity.Mathematics;

namespace Landfall.Network
{
    public class UnityTransportClientNetworker : ClientNetworkerBase
    {
        private NetworkDriver m_driver;
        private NetworkConnection m_connection;
        private NetworkPipeline m_reliablePipeline;
        private NetworkPipeline m_unreliablePipeline;
        /// <summary>
        /// Holds either a direct address as ip:port or the relay join code.
        /// </summary>
        private string m_serverIdentifer;
        /// <summary>
        /// Set by Join and cleared by Disonnect and Shutdown; while it is false, Update does
        /// nothing.
        /// </summary>
        private bool m_ready;

        public UnityTransportClientNetworker(ServerConnector serverConnector) : base(serverConnector)
        {
        }

        public void Connect(string ip, ushort port)
        {
            m_serverIdentifer = ip + ":" + port.ToString();
            LandLog.Log(string.Format("CONNECTING TO: {0} : {1}", ip, port));
            // A direct connection passes false, so Join connects without binding first.
            Join(NetworkEndPoint.Parse(ip, port, NetworkFamily.Ipv4), default(NetworkSettings), false);
        }

        public async void ConnectViaRelay(string joinCode)
        {
            // Set before the await, so it holds the join code even if joining fails.
            m_serverIdentifer = joinCode;

            try
            {
                // Only RelayServiceException is caught; as an async void method, its callers
                // cannot await it or observe other exceptions.
                JoinAllocation allocation = await RelayService.Instance.JoinAllocationAsync(joinCode);
                LandLog.Log("Player Allocation ID: " + allocation.AllocationId.ToString());

                var relayServerData = new RelayServerData(allocation, "udp");
                var settings = default(NetworkSettings);
                settings.WithRelayParameters(ref relayServerData, 3000);

                // Relay connections pass true, so Join binds the driver before connecting.
                Join(NetworkEndPoint.AnyIpv4, settings, true);
            }
            catch (RelayServiceException e)
            {
                LandLog.LogError(e.Message + "\n" + e.StackTrace);
            }
        }

        private void Join(NetworkEndPoint endPoint, NetworkSettings networkSettings, bool relay = false)
        {
            networkSettings.WithBaselibNetworkInterfaceParameters(1024, 1024, 43840u);
            networkSettings.WithReliableStageParameters(64);
            networkSettings.WithFragmentationStageParameters(20000);

            m_driver = NetworkDriver.Create(networkSettings);
            // The reliable pipeline fragments first and then sequences reliably, so large messages
            // can be split and still arrive in order. The unreliable one only sequences, so
            // packets older than the newest one received are dropped.
            m_reliablePipeline = m_driver.CreatePipeline(typeof(FragmentationPipelineStage), typeof(ReliableSequencedPipelineStage));
            m_unreliablePipeline = m_driver.CreatePipeline(typeof(UnreliableSequencedPipelineStage));
            m_connection = default(NetworkConnection);

            if (relay)
            {
                // Bind returns 0 on success; a failure is logged and the connect below is still
                // attempted.
                if (m_driver.Bind(endPoint) != 0)
                {
                    LandLog.LogError("Player client failed to bind");
                }
                else
                {
                    LandLog.Log("Player client bound to Relay server");
                }
            }

            m_connection = m_driver.Connect(endPoint);
            // Update starts pumping the driver from here, before the Connect event has arrived.
            m_ready = true;
        }

        public override void Disonnect()
        {
            // Only a created connection is closed. The driver update here lets the disconnect go
            // out now, since Update stops once m_ready is false.
            if (m_connection.IsCreated)
            {
                LandLog.Log("Disconnected from server");
                m_driver.Disconnect(m_connection);
                m_driver.ScheduleUpdate().Complete();
            }

            m_ready = false;
        }

        public override void Update()
        {
            if (!m_ready)
            {
                return;
            }

            // The driver must be updated before its events can be popped.
            m_driver.ScheduleUpdate().Complete();

            // No connection exists before Join, or after a Disconnect event has reset it.
            if (!m_connection.IsCreated)
            {
                return;
            }

            DataStreamReader stream;
            NetworkEvent.Type eventType;

            // Drains every queued event in this call, stopping at Empty.
            while ((eventType = m_connection.PopEvent(m_driver, out stream, out NetworkPipeline pipeline)) != NetworkEvent.Type.Empty)
            {
                if (eventType == NetworkEvent.Type.Connect)
                {
                    LandLog.Log("Client connected to server");
                    m_serverConnector.SendInitRequest();
                }
                else if (eventType == NetworkEvent.Type.Data)
                {
                    // Each data message starts with a ushort byte count, matching what
                    // SendMessageToServer writes.
                    ushort length = stream.ReadUShort();
                    // Temp memory lasts only for this frame, so the bytes are copied into a
                    // managed array for the package and the native array is disposed straight
                    // after.
                    var bytes = new NativeArray<byte>(length, Allocator.Temp, NativeArrayOptions.ClearMemory);
                    stream.ReadBytes(bytes);

                    ClientPackage package = new ClientPackage(bytes.ToArray());
                    m_serverConnector.OnEvent(package);

                    bytes.Dispose();
                }
                else if (eventType == NetworkEvent.Type.Disconnect)
                {
                    // Resetting the connection makes later Updates return right after pumping the
                    // driver.
                    m_connection = default(NetworkConnection);
                    LandLog.Log("Client disconnected from server");
                    m_serverConnector.OnDisconnect();
                }
            }
        }

        public override void SendMessageToServer(EventCode code, byte[] buffer, bool reliable)
        {
            // The event code fills byte 0 and the buffer follows. For example, a 3-byte buffer
            // gives a 4-byte message, sent as the ushort 4 and then the 4 bytes, 6 bytes in all.
            byte[] message = new byte[buffer.Length + 1];
            message[0] = (byte)code;
            Array.Copy(buffer, 0, message, 1, buffer.Length);

            var nativeMessage = new NativeArray<byte>(message, Allocator.TempJob);
            // The ushort prefix limits a message to 65535 bytes, code byte included.
            ushort length = (ushort)message.Length;

            m_driver.BeginSend(reliable ? m_reliablePipeline : m_unreliablePipeline, m_connection, out DataStreamWriter writer, 0);
            writer.WriteUShort(length);
            writer.WriteBytes(nativeMessage);
            m_driver.EndSend(writer);

            // WriteBytes has already copied the data into the writer, so the native array can be
            // freed.
            nativeMessage.Dispose();
        }

        public override string GetServerIdentifier()
        {
            return m_serverIdentifer;
        }

        public override void Shutdown()
        {
            // Only stops Update from pumping the driver; no disconnect is sent.
            m_ready = false;
        }
    }

    [Serializable]
    public class BattlepassStats
    {
        /// <summary>
        /// One entry per pass name is intended; AddPass does not check for an existing entry, and
        /// lookups return the first match.
        /// </summary>
        public BattlepassInstanceStats[] IntanceStats;

        public BattlepassStats(string selectedPass)
        {
            // Starts with the selected pass at level 0 with no XP.
            IntanceStats = new BattlepassInstanceStats[] { new BattlepassInstanceStats(selectedPass) };
        }

        public bool HasPass(string passName)
        {
            for (int i = 0; i < IntanceStats.Length; i++)
            {
                if (IntanceStats[i].passName == passName)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddPass(string passName)
        {
            List<BattlepassInstanceStats> newPasses = IntanceStats.ToList();
            newPasses.Add(new BattlepassInstanceStats(passName));
            IntanceStats = newPasses.ToArray();
        }

        public BattlepassInstanceStats GetPass(string passName)
        {
            for (int i = 0; i < IntanceStats.Length; i++)
            {
                if (IntanceStats[i].passName == passName)
                {
                    return IntanceStats[i];
                }
            }

            // The new instance is not stored, so changes to it are kept only if it is passed to
            // SetStatInstance.
            LandLog.Log("Returning new instance of battle pass stats, non recieved from playfab");
            return new BattlepassInstanceStats(passName);
        }

        public void SetStatInstance(BattlepassInstanceStats passInstance)
        {
            List<BattlepassInstanceStats> newPasses = IntanceStats.ToList();

            // BattlepassInstanceStats defines no Equals here, so Contains compares references: the
            // same object is not added twice, but a different object with the same passName is.
            if (!newPasses.Contains(passInstance))
            {
                newPasses.Add(passInstance);
            }

            IntanceStats = newPasses.ToArray();
        }
    }

    [Serializable]
    public class BattlepassInstanceStats
    {
        public string passName;

        public uint level;
        public uint xp;

        public BattlepassInstanceStats(string passName)
        {
            this.passName = passName;
            level = 0;
            xp = 0;
        }

        public void AddXP(uint xp)
        {
            this.xp += xp;

            // At most 10 levels are gained per call, and the remaining XP stays in xp. A level is
            // gained only when xp exceeds the requirement, so exactly meeting it does not level
            // up. Example: at level 0, adding 10000 XP meets a need of 4800 and leaves 5200 at
            // level 1; that meets a need of 4896 and leaves 304 at level 2; the next need is 4999,
            // so it stops.
            for (int i = 0; i < 10; i++)
            {
                uint totalXpNeeded = (uint)Mathf.CeilToInt(GetXPNeededToLevel(level, passName));

                if (this.xp <= totalXpNeeded)
                {
                    break;
                }

                this.xp -= totalXpNeeded;
                level++;
            }
        }

        //the function for determining how much xp is needed to level
        public static float GetXPNeededToLevel(uint level, string passName)
        {
            // Level 0 needs 40 × 120 = 4800 and level 1 needs 40.8 × 120 = 4896; the need grows
            // slightly faster than linearly with level.
            return (40.0f + Mathf.Pow(level, 1.05f) * 0.8f) * 120.0f;
        }
    }

    public static class ResultsStats
    {
        public enum Result
        {
            None,
            Defeat,
            Victory
        }

        /// <summary>
        /// Last match result: GameEnded sets it and Reset returns it to None.
        /// </summary>
        public static Result reslut = Result.None;

        public struct KillInformation
        {
            public string PlayerName;
            public int[] GearData;
            public float Timestamp;
            public string epicID;
            public Pickup weaponEntry;

            /// <summary>
            /// Timestamp stays float.MinValue until AddKill or AddDeath sets it, and weaponEntry
            /// stays null when the loot database has no entry for the weapon ID.
            /// </summary>
            public KillInformation(string playerName, string epicID, int[] gearData, int weapon)
            {
                weaponEntry = null;
                Timestamp = float.MinValue;

                this.epicID = epicID;
                this.PlayerName = playerName;
                this.GearData = gearData;

                if (LootDatabase.Instance.HasDataEntry(weapon))
                {
                    this.weaponEntry = LootDatabase.Instance.GetDataEntry(weapon).pickup;
                }
            }
        }

        public static List<KillInformation> Kills = new List<KillInformation>();
        public static List<KillInformation> Killers = new List<KillInformation>();

        /// <summary>
        /// Both start at byte.MaxValue and are reset to it, until GameStarted and GameEnded set
        /// them.
        /// </summary>
        public static byte teamCount = byte.MaxValue;
        public static byte teamPlacement = byte.MaxValue;

        public static float timeStarted = float.MinValue;

        /// <summary>
        /// timeStarted is not reset here; GameStarted sets it for the next match.
        /// </summary>
        public static void Reset()
        {
            Kills.Clear();
            Killers.Clear();
            reslut = Result.None;
            LandLog.Log("Reset Stats");
            teamCount = byte.MaxValue;
            teamPlacement = byte.MaxValue;
        }

        public static void GameStarted(byte _teamCount)
        {
            timeStarted = Time.unscaledTime;
            teamCount = _teamCount;
        }

        public static void GameEnded(byte teamPlacing)
        {
            teamPlacement = teamPlacing;
            // Only placement 1 counts as a victory; every other placement, 0 included, is a
            // defeat.
            reslut = teamPlacement == 1 ? Result.Victory : Result.Defeat;
        }

        public static void AddKill(KillInformation player)
        {
            // KillInformation is a struct passed by value, so the timestamp is set on this copy,
            // which is the one stored; the caller's copy keeps its old Timestamp. The value is
            // unscaled seconds since GameStarted, so GameStarted must have run first.
            player.Timestamp = Time.unscaledTime - timeStarted;
            Kills.Add(player);
        }

        public static void AddDeath(KillInformation killer)
        {
            // Same timing as AddKill, stored in Killers.
            killer.Timestamp = Time.unscaledTime - timeStarted;
            Killers.Add(killer);
        }
    }
}
