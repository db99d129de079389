// Stand-in for the engine's player loop: object lists, life cycle, delayed calls, destroys, frames.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

internal static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();   // creation order, prefabs too
    static readonly List<Behaviour> behaviours = new List<Behaviour>();
    static readonly List<Object> toDestroy = new List<Object>();
    static readonly List<Scheduled> scheduled = new List<Scheduled>();
    static int deferring;
    static List<(Transform t, bool tree)> deferred = new List<(Transform, bool)>();

    sealed class Scheduled
    {
        public Behaviour owner;
        public string name;
        public double due;
        public int frame;
        public Action action;
    }

    /// <summary>
    /// Time here is the frame count over a fixed rate, so every frame lasts exactly
    /// 1/FramesPerSecond seconds; Unity's clock follows the real length of each frame.
    /// </summary>
    internal static double Now => (double)Time.frameCount / Time.FramesPerSecond;

    internal static IEnumerable<GameObject> SceneObjects() {
        for (int i = 0; i < objects.Count; i++)
            if (!objects[i].destroyed && !objects[i].IsPrefab) yield return objects[i];
    }

    internal static void Created(GameObject go) {
        objects.Add(go);
        if (deferring > 0) deferred.Add((go.transform, false));
    }

    internal static void AddTransform(GameObject go, Transform t) {
        t.owner = go;
        go.components.Add(t);
    }

    // Unity swaps a GameObject's Transform for a RectTransform when one is added.
    internal static RectTransform MakeRect(GameObject go) {
        Transform old = go.transform;
        if (old is RectTransform r) return r;
        r = new RectTransform { owner = go, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl };
        r.parentTransform = old.parentTransform;
        if (r.parentTransform != null) r.parentTransform.children[r.parentTransform.children.IndexOf(old)] = r;
        foreach (Transform c in old.children) { c.parentTransform = r; r.children.Add(c); }
        go.components[0] = r;
        old.destroyed = true;
        return r;
    }

    internal static void Attach(GameObject go, Component c) {
        c.owner = go;
        go.components.Add(c);
        if (c is Behaviour b) behaviours.Add(b);
    }

    internal static Component AddComponent(GameObject go, Type type) {
        // Only m_Type0 of each RequireComponent is read here, so a second or third required type
        // is not added, as Unity would add it.
        foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (typeof(Component).IsAssignableFrom(req.m_Type0) && go.components.Find(x => req.m_Type0.IsInstanceOfType(x)) == null) AddComponent(go, req.m_Type0);
        if (type == typeof(RectTransform)) return MakeRect(go);
        var c = (Component)Activator.CreateInstance(type, true);
        // As Unity's serializer does, a script's serialized fields of array, list, UnityEvent and
        // [Serializable] class types are never null: empty or default instances.
        for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                Type ft = f.FieldType;
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null
                    || ft == typeof(string) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || !Cloner.Copyable(ft)) continue;
                f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                    : ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft));
            }
        Attach(go, c);
        Refresh(go.transform, false);
        return c;
    }

    // Runs building code with the life cycle held back, then wakes what it made (Awake, OnEnable).
    internal static void Build(Action build) {
        deferring++;
        try { build(); }
        finally { deferring--; }
        if (deferring > 0) return;
        List<(Transform t, bool tree)> list = deferred;
        deferred = new List<(Transform, bool)>();
        foreach (var d in list) Refresh(d.t, d.tree);
    }

    // Brings the life cycle of an object (and its subtree) in line with its active and enabled flags.
    internal static void Refresh(Transform t, bool tree) {
        if (deferring > 0) { deferred.Add((t, tree)); return; }
        GameObject go = t.gameObject;
        if (go.destroyed) return;
        foreach (Component c in go.components.ToArray()) {
            if (!(c is Behaviour b) || b.destroyed) continue;
            if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            bool on = b.awoken && b.isEnabled && go.activeInHierarchy && !b.destroyed;
            if (on && !b.onEnableCalled) { b.onEnableCalled = true; Call(b, "OnEnable"); }
            else if (!on && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
        }
        if (tree) foreach (Transform child in t.children.ToArray()) Refresh(child, true);
    }

    internal static void Call(Behaviour b, string message) {
        MethodInfo m = Messages.Find(b.GetType(), message, 0);
        if (m != null) Invoke(m, b, null);
    }

    internal static void Invoke(MethodInfo m, object target, object[] args) {
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) { LogException(e.InnerException); }
    }

    internal static void LogException(Exception e) => Console.Out.WriteLine("Exception: " + e);

    internal static void Destroy(Object obj) {
        if (obj is null || obj.destroyed || toDestroy.Contains(obj)) return;
        toDestroy.Add(obj);
    }

    internal static void DestroyNow(Object obj) {
        if (obj is null || obj.destroyed) return;
        if (obj is GameObject go) {
            var all = new List<GameObject>();
            Collect(go.transform, all);
            foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) Disable(c);
            foreach (GameObject g in all) foreach (Component c in g.components.ToArray()) Finish(c);
            foreach (GameObject g in all) g.destroyed = true;
            go.transform.parentTransform?.children.Remove(go.transform);
        } else if (obj is Component c && !(obj is Transform)) {
            Disable(c);
            Finish(c);
            c.owner.components.Remove(c);
        } else if (!(obj is Transform)) {
            obj.destroyed = true;
        }
    }

    static void Collect(Transform t, List<GameObject> all) {
        all.Add(t.gameObject);
        foreach (Transform c in t.children) Collect(c, all);
    }

    static void Disable(Component c) {
        if (c is Behaviour b && b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable"); }
    }

    static void Finish(Component c) {
        if (c is MonoBehaviour mb) Coroutines.Stop(mb, x => true);
        if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
        c.destroyed = true;
    }

    internal static void Schedule(Behaviour owner, string name, float delay, Action action) =>
        scheduled.Add(new Scheduled { owner = owner, name = name, due = Now + delay, frame = Time.frameCount, action = action });

    internal static void CancelScheduled(Behaviour owner, string name) =>
        scheduled.RemoveAll(s => s.owner == (object)owner && (name == null || s.name == name));

    /// <summary>
    /// A frame here has no FixedUpdate, physics or rendering step, unlike Unity's player loop.
    /// </summary>
    internal static void Frame() {
        SceneManager.ProcessLoads();
        for (int i = 0; i < behaviours.Count; i++) {
            Behaviour b = behaviours[i];
            if (!b.started && b.onEnableCalled && !b.destroyed) { b.started = true; Call(b, "Start"); }
        }
        Each("Update");
        foreach (Scheduled s in scheduled.ToArray()) {
            if (s.owner.destroyed) { scheduled.Remove(s); continue; }
            // As in Unity, even a 0-second call runs on a later frame than the one that made it.
            if (Now + 1e-5 < s.due || s.frame == Time.frameCount) continue;
            scheduled.Remove(s);
            try { s.action(); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (Exception e) { LogException(e); }
        }
        Coroutines.Step(false);
        Each("LateUpdate");
        Coroutines.Step(true);
        foreach (Object obj in toDestroy.ToArray()) DestroyNow(obj);
        toDestroy.Clear();
        objects.RemoveAll(o => o.destroyed);
        behaviours.RemoveAll(b => b.destroyed);
        Time.frameCount++;
    }

    static void Each(string message) {
        int n = behaviours.Count;
        for (int i = 0; i < n; i++) {
            Behaviour b = behaviours[i];
            if (b.started && b.onEnableCalled && !b.destroyed) Call(b, message);
        }
    }

    // Forgets every object and pending piece of work, for a fresh start in the same process.
    internal static void Reset() {
        foreach (GameObject go in objects) {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }
        objects.Clear();
        behaviours.Clear();
        toDestroy.Clear();
        scheduled.Clear();
        deferred.Clear();
        deferring = 0;
        Coroutines.Clear();
        SceneManager.Clear();
        Time.frameCount = 0;
        Random.Reseed();
        Application.quitRequested = false;
        Input.mousePosition = Vector3.zero;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
