// Stand-in for Unity's UnityEngine.Resources (engine core): assets the host registers by path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host side: makes the asset loadable at the path.
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;

        internal static void Clear() => assets.Clear();
    }
}
