// Stands in for Unity's API (UnityEngine.SceneManagement): scenes are built by code that the
// host registers under their names; loading one destroys the current scene's objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static AsyncOperation pending;
        static Scene active;

        /// <summary>Stand-in member: the host registers the code that builds a scene.</summary>
        public static void Register(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { pending = new AsyncOperation { sceneName = sceneName, progress = 0.9f }; }

        /// <summary>progress reaches 0.9 after a frame and waits there for allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return pending = new AsyncOperation { sceneName = sceneName }; }

        internal static void EndFrame()
        {
            AsyncOperation operation = pending;
            if (operation == null) return;
            if (operation.progress < 0.9f) { operation.progress = 0.9f; return; }
            if (!operation.allowSceneActivation) return;
            pending = null;
            Engine.DestroyScene();
            active = new Scene { name = operation.sceneName };
            Action build;
            if (builders.TryGetValue(operation.sceneName, out build)) build();
            operation.progress = 1;
            operation.isDone = true;
        }
    }
}
