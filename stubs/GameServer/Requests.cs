// Stand-in server tool: reads a client's request field by field, in the layout the client's request methods write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Landfall.Network;

namespace StandInServers
{
    public static class Requests
    {
        // type:name pairs: byte bool short int float, vec (3 floats), dir (3 bytes), rot (a rotation
        // byte, then 6 bytes below 4), text (byte length + UTF-16), str (BinaryWriter string), ints
        // (int count + ints), shorts (byte count + shorts), rest (what is left, as hex). A field the
        // payload ends before is left out, as with a marker removal.
        public static readonly Dictionary<EventCode, string> Layouts = new Dictionary<EventCode, string>
        {
            [EventCode.ACRequestedData] = "rest:data",
            [EventCode.AdminCommand] = "str:command rest:parameters",
            [EventCode.BossFightResult] = "bool:win byte:difficulty",
            [EventCode.CarDamage] = "byte:player byte:part int:car float:health",
            [EventCode.CarTemporaryUpdate] = "byte:player vec:position rot:rotation int:car",
            [EventCode.CarUpdate] = "byte:player vec:position rot:rotation dir:input byte:state",
            [EventCode.ChatMessage] = "byte:player text:message",
            [EventCode.DamageEvent] = "byte:victim byte:entity float:health vec:direction bool:force rest:force-or-dontReturnToSender",
            [EventCode.GearChange] = "byte:player ints:gear",
            [EventCode.NetworkPlayerTransmittedPackage] = "byte:transmitter rest:package",
            [EventCode.PassangerUpdate] = "byte:player float:pitch float:yaw bool:ads",
            [EventCode.Ping] = "int:token",
            [EventCode.PlayerDead] = "byte:player",
            [EventCode.PlayerEffect] = "byte:victim byte:effect rest:values",
            [EventCode.PlayerFire] = "byte:player byte:mode int:ammo rest:extra",
            [EventCode.PlayerLand] = "byte:player vec:position",
            [EventCode.PlayerMarkerAdded] = "byte:player byte:action vec:position vec:normal byte:type",
            [EventCode.PlayerState] = "byte:player byte:state",
            [EventCode.PlayerUpdate] = "byte:player vec:position float:pitch float:yaw bool:ads dir:direction byte:movement",
            [EventCode.RequestAirplaneDrop] = "byte:player vec:forward",
            [EventCode.RequestBlessing] = "byte:player rest:slot-and-blessing-or-three-blessings",
            [EventCode.RequestClickInteract] = "byte:player int:drop",
            [EventCode.RequestCurseCleanse] = "byte:player byte:curse",
            [EventCode.RequestDefuseBomb] = "",
            [EventCode.RequestHealing] = "byte:player int:item",
            [EventCode.RequestHealthState] = "byte:player float:health",
            [EventCode.RequestItemDrop] = "byte:player int:item int:count vec:position",
            [EventCode.RequestItemThrow] = "byte:player int:item int:count vec:position vec:rotation",
            [EventCode.RequestPlantBomb] = "vec:position",
            [EventCode.RequestPurchaseGun] = "byte:player int:weapon int:ammo ints:attachments",
            [EventCode.RequestRespawnTeamMate] = "int:zero byte:teammate",
            [EventCode.RequestSeat] = "byte:player int:car int:seat byte:action",
            [EventCode.RequestStopDefuse] = "",
            [EventCode.RequestSyncProjectileEvent] = "int:sync bool:removed bool:everyone bool:includeSelf bool:static rest:data",
            [EventCode.RequestWeaponPickUp] = "byte:player int:item byte:slot",
            [EventCode.RequestWorldState] = "byte:player",
            [EventCode.ReviveState] = "byte:state byte:player byte:group byte:friend",
            [EventCode.RingDeath] = "byte:player",
            [EventCode.SendCatchPhrase] = "",
            [EventCode.SpectatorRequest] = "byte:player",
            [EventCode.TABGPing] = "int:token",
            [EventCode.ThrowChatMessage] = "byte:player text:message",
            [EventCode.WeaponChange] = "byte:player byte:slot short:w1 short:w2 short:w3 short:w4 short:w5 shorts:attachments short:throwable",
        };

        // The request's fields as name=value; null for a code with no layout.
        public static string Describe(EventCode code, byte[] payload)
        {
            if (!Layouts.TryGetValue(code, out string layout))
                return null;
            List<string> fields = new List<string>();
            using (BinaryReader r = new BinaryReader(new MemoryStream(payload)))
            {
                foreach (string field in layout.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (r.BaseStream.Position >= payload.Length)
                        break;
                    string[] typeAndName = field.Split(':');
                    fields.Add(typeAndName[1] + "=" + Read(r, typeAndName[0]));
                }
            }
            return string.Join(" ", fields);
        }

        private static string Read(BinaryReader r, string type)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (type)
            {
                case "byte": return r.ReadByte().ToString();
                case "bool": return r.ReadBoolean().ToString();
                case "short": return r.ReadInt16().ToString();
                case "int": return r.ReadInt32().ToString();
                case "float": return r.ReadSingle().ToString(inv);
                case "vec": return $"({r.ReadSingle().ToString(inv)}, {r.ReadSingle().ToString(inv)}, {r.ReadSingle().ToString(inv)})";
                case "dir": return GameServer.Hex(r.ReadBytes(3));
                case "rot":
                    byte id = r.ReadByte();
                    return id >= 4 ? id.ToString() : id + ":" + GameServer.Hex(r.ReadBytes(6));
                case "text": return "\"" + Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte())) + "\"";
                case "str": return "\"" + r.ReadString() + "\"";
                case "ints": return List(r.ReadInt32(), () => r.ReadInt32().ToString());
                case "shorts": return List(r.ReadByte(), () => r.ReadInt16().ToString());
                default: return GameServer.Hex(r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)));
            }
        }

        private static string List(int count, Func<string> read)
        {
            string[] items = new string[count];
            for (int i = 0; i < count; i++)
                items[i] = read();
            return "[" + string.Join(",", items) + "]";
        }
    }
}
