/*
 * Four attribute value types, numbered 0 (Boolean) to 3 (String).
 */
namespace Epic.OnlineServices
{
    public enum AttributeType
    {
        Boolean,
        Int64,
        Double,
        String
    }
}
