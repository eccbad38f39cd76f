// Stand-in server tool: builds a packet payload from typed console fields, as the client's handlers read them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace StandInServers
{
    public static class Fields
    {
        public const string Help =
            "  fields: byte:N bool:true|false short:N ushort:N int:N ulong:N float:F\n" +
            "          string:TEXT   byte length + UTF-16 (chat, kill feed, names in most handlers)\n" +
            "          utf8:TEXT     int length + UTF-8 (player names in Login)\n" +
            "          unicode:TEXT  int length + UTF-16 (grave stone phrases)\n" +
            "          str:TEXT      BinaryWriter string, 7-bit length + UTF-8 (BinaryReader.ReadString)\n" +
            "          hex:0A0B..    raw bytes\n" +
            "  quote a text with spaces: string:\"hello there\"";

        // Splits a line on spaces, keeping double-quoted parts together (the quotes are dropped).
        public static List<string> Split(string line)
        {
            List<string> parts = new List<string>();
            StringBuilder current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                        parts.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any)
                parts.Add(current.ToString());
            return parts;
        }

        public static byte[] Build(IEnumerable<string> fields)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                foreach (string field in fields)
                {
                    int colon = field.IndexOf(':');
                    if (colon < 0)
                        throw new FormatException("field without type: " + field);
                    string type = field.Substring(0, colon).ToLowerInvariant();
                    string value = field.Substring(colon + 1);
                    CultureInfo inv = CultureInfo.InvariantCulture;
                    switch (type)
                    {
                        case "byte": writer.Write(byte.Parse(value, inv)); break;
                        case "bool": writer.Write(bool.Parse(value)); break;
                        case "short": writer.Write(short.Parse(value, inv)); break;
                        case "ushort": writer.Write(ushort.Parse(value, inv)); break;
                        case "int": writer.Write(int.Parse(value, inv)); break;
                        case "ulong": writer.Write(ulong.Parse(value, inv)); break;
                        case "float": writer.Write(float.Parse(value, inv)); break;
                        case "string":
                            byte[] unicode = Encoding.Unicode.GetBytes(value);
                            writer.Write(checked((byte)unicode.Length));
                            writer.Write(unicode);
                            break;
                        case "utf8":
                            WriteWithIntLength(writer, Encoding.UTF8.GetBytes(value));
                            break;
                        case "unicode":
                            WriteWithIntLength(writer, Encoding.Unicode.GetBytes(value));
                            break;
                        case "str": writer.Write(value); break;
                        case "hex": writer.Write(Convert.FromHexString(value)); break;
                        default: throw new FormatException("unknown field type: " + type);
                    }
                }
            }
            return stream.ToArray();
        }

        public static void WriteWithIntLength(BinaryWriter writer, byte[] bytes)
        {
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }
    }
}
