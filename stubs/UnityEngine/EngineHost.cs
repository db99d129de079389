// The host's side of the engine stand-in (no Unity counterpart): the start program and the tests
// register scene builders, make prefabs and run frames through it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineHost
{
    // A builder makes the scene's objects; their Awake and OnEnable run after it returns.
    public static void RegisterScene(string name, Action build) => SceneManager.builders[name] = build;

    // Runs building code (e.g. prefabs made outside a scene builder) with the life cycle held back.
    public static void Build(Action build) => Engine.Build(build);

    // A prefab asset: it and the objects under it never run, are not found, survive scene loads,
    // and are what the game instantiates.
    public static GameObject NewPrefab(string name) {
        var go = new GameObject(name);
        go.prefab = true;
        return go;
    }

    // One frame: scene loads, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame
    // coroutines, destroys; then the clock moves on by 1/60 s.
    public static void Frame() => Engine.Frame();

    public static void Wait(float seconds) {
        double until = Engine.Now + seconds - 1e-5;
        while (Engine.Now < until) Engine.Frame();
    }

    // Every live scene object, in creation order.
    public static List<GameObject> GameObjects() => new List<GameObject>(Engine.SceneObjects());

    public static bool QuitRequested => Application.quitRequested;

    public static event Action<Scene, LoadSceneMode> SceneLoaded {
        add => SceneManager.loaded += value;
        remove => SceneManager.loaded -= value;
    }

    // Raised by Reset, so other stand-ins can clear their own statics.
    public static event Action OnReset;

    // Destroys everything, forgets builders, scene-load handlers and pending work, restarts the
    // clock and re-seeds Random from GAME_SEED.
    public static void Reset() {
        Engine.Reset();
        OnReset?.Invoke();
    }
}
