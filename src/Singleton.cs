using UnityEngine;

/// <summary>
/// Gives a component type one shared instance, found in the loaded scenes the first time it is
/// asked for and again once that one is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            return s_Instance;
        }
    }
}
