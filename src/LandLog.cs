using UnityEngine;

/// <summary>
/// The project's logger: every message goes through Unity's Debug log, with the object it concerns when given.
/// </summary>
public static class LandLog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(string message, Object context)
    {
        Debug.Log(message, context);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void LogError(string message, Object context)
    {
        Debug.LogError(message, context);
    }
}
