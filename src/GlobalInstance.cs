using UnityEngine;

/// <summary>
/// One shared instance of a component type: Instance finds it in the loaded scenes, or makes an
/// object holding one when there is none. HasInstance says whether one exists without making one.
/// </summary>
public class GlobalInstance<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static bool HasInstance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
            }
            return s_Instance != null;
        }
    }

    public static T Instance
    {
        get
        {
            if (!HasInstance)
            {
                s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return s_Instance;
        }
    }
}
