// Stand-in for UnityEngine.SceneManagement.SceneManager: a load runs the builder the host registered
// for that scene name, at the start of the next frame (over two frames when asynchronous).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    sealed class Load : AsyncOperation
    {
        public string sceneName;
        public LoadSceneMode mode;
        public bool async;
    }

    internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
    internal static event Action<Scene, LoadSceneMode> loaded;
    static readonly List<Load> pending = new List<Load>();
    static Scene active;

    public static Scene GetActiveScene() => active;

    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
        pending.Add(new Load { sceneName = sceneName, mode = mode });

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
        var op = new Load { sceneName = sceneName, mode = mode, async = true };
        pending.Add(op);
        return op;
    }

    // Called at the start of a frame. An asynchronous load reaches 0.9 in one frame and is
    // activated in a later one once allowSceneActivation is true; loads behind it wait.
    internal static void ProcessLoads() {
        while (pending.Count > 0) {
            Load op = pending[0];
            if (op.async && op.progressValue < 0.9f) { op.progressValue = 0.9f; return; }
            if (!op.allowSceneActivation) return;
            pending.RemoveAt(0);
            Run(op.sceneName, op.mode);
            op.progressValue = 1f;
            op.done = true;
        }
    }

    static void Run(string sceneName, LoadSceneMode mode) {
        if (!builders.TryGetValue(sceneName, out Action build)) {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return;
        }
        if (mode == LoadSceneMode.Single) {
            foreach (GameObject go in new List<GameObject>(Engine.SceneObjects()))
                if (go.transform.parentTransform == null && !go.dontDestroy) Engine.DestroyNow(go);
            active = new Scene(sceneName);
        }
        Engine.Build(build);
        loaded?.Invoke(new Scene(sceneName), mode);
    }

    internal static void Clear() {
        builders.Clear();
        loaded = null;
        pending.Clear();
        active = default;
    }
}
