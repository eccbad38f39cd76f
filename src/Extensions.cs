using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// The asset in Resources named after the type, or a new empty one when there is none.
    /// </summary>
    public static T LoadAssetOrCreate<T>() where T : ScriptableObject
    {
        T asset = Resources.Load(typeof(T).Name) as T;
        return asset != null ? asset : ScriptableObject.CreateInstance<T>();
    }

    /// <summary>
    /// Returns the component of that type on the object, adding one if it has none.
    /// </summary>
    public static T FetchComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// Depth first: the first match among a child and its descendants wins before the next child.
    /// Null when nothing below t has the name.
    /// </summary>
    public static Transform FindChildRecursively(this Transform t, string name)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindChildRecursively(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            go.transform.GetChild(i).gameObject.SetLayerRecursively(layer);
        }
    }

    public static bool IsBitSet(this byte b, int bit)
    {
        return (b & (1 << bit)) != 0;
    }

    public static byte SetBit(this byte b, int bit)
    {
        return (byte)(b | (1 << bit));
    }
}
