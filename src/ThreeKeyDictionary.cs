using System.Collections.Generic;

/// <summary>
/// A dictionary keyed by three keys together. Reading a combination never set gives the default
/// value (null for reference types); setting one adds or replaces it.
/// </summary>
public class ThreeKeyDictionary<TKey1, TKey2, TKey3, TValue>
{
    private readonly Dictionary<(TKey1, TKey2, TKey3), TValue> m_Values = new Dictionary<(TKey1, TKey2, TKey3), TValue>();

    public TValue this[TKey1 key1, TKey2 key2, TKey3 key3]
    {
        get
        {
            m_Values.TryGetValue((key1, key2, key3), out TValue value);
            return value;
        }
        set
        {
            m_Values[(key1, key2, key3)] = value;
        }
    }
}
