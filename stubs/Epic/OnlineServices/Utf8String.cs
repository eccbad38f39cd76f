// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Utf8String: a UTF-8 string held as bytes.
using System.Text;

namespace Epic.OnlineServices
{
    public sealed class Utf8String
    {
        public Utf8String(byte[] bytes)
        {
            Bytes = bytes;
        }

        public Utf8String(string value)
        {
            Bytes = Encoding.UTF8.GetBytes(value);
        }

        public byte[] Bytes { get; }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(Bytes).TrimEnd('\0');
        }

        public static implicit operator string(Utf8String value)
        {
            return value?.ToString();
        }

        public static implicit operator Utf8String(string value)
        {
            return value == null ? null : new Utf8String(value);
        }
    }
}
