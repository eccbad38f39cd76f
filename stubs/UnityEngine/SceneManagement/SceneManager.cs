// Stand-in for Unity's UnityEngine.SceneManagement (engine core): scenes are builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        static readonly List<(Scene scene, Action build)> scenes = new List<(Scene, Action)>();
        static Scene active;
        static (Scene scene, Action build)? pending;

        // Host side: the builder creates the scene's objects; their Awake and OnEnable run after it returns.
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.scene.name == name);
            scenes.Add((new Scene(name, buildIndex), build));
        }

        public static Scene GetActiveScene() => active;

        // As in Unity, the scene loads at the start of the next frame.
        public static void LoadScene(int sceneBuildIndex) => Queue(scenes.FindIndex(s => s.scene.buildIndex == sceneBuildIndex), "build index " + sceneBuildIndex);

        public static void LoadScene(string sceneName) => Queue(scenes.FindIndex(s => s.scene.name == sceneName), "'" + sceneName + "'");

        static void Queue(int index, string what)
        {
            if (index < 0)
                Debug.LogError("Scene " + what + " couldn't be loaded because it has not been added to the build settings.");
            else
                pending = scenes[index];
        }

        internal static void LoadPending()
        {
            if (pending == null)
                return;
            (Scene scene, Action build) = pending.Value;
            pending = null;
            Engine.DestroySceneObjects(false);
            active = scene;
            Engine.BeginDefer();
            try
            {
                build?.Invoke();
            }
            finally
            {
                Engine.EndDefer();
            }
        }

        internal static void Clear()
        {
            scenes.Clear();
            pending = null;
            active = default;
        }
    }
}
