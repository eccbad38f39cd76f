// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Handle and ProductUserId (Connect interface user).
namespace Epic.OnlineServices
{
    public abstract class Handle
    {
    }

    public sealed class ProductUserId : Handle
    {
        private readonly string m_id;

        private ProductUserId(string id)
        {
            m_id = id;
        }

        public static ProductUserId FromString(Utf8String productUserIdString)
        {
            return productUserIdString == null ? null : new ProductUserId(productUserIdString);
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(m_id);
        }

        public Result ToString(out Utf8String outBuffer)
        {
            outBuffer = IsValid() ? new Utf8String(m_id) : null;
            return IsValid() ? Result.Success : Result.InvalidParameters;
        }

        public override string ToString()
        {
            return m_id;
        }

        public override bool Equals(object obj)
        {
            return obj is ProductUserId other && other.m_id == m_id;
        }

        public override int GetHashCode()
        {
            return m_id?.GetHashCode() ?? 0;
        }
    }
}
