// Stand-in for UnityEngine.GameObject: components, active flags, tag/layer, lookups by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    internal bool prefab;       // set on a prefab root: the tree is an asset, never live
    internal bool dontDestroy;  // set on a root by DontDestroyOnLoad

    public GameObject(string name) {
        this.name = name;
        Engine.AddTransform(this, new Transform());
        Engine.Created(this);
    }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    /// <summary>
    /// Any string is kept as the tag, while Unity throws when a tag that is not defined is set.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public bool activeSelf => active;
    public bool activeInHierarchy {
        get {
            if (!active) return false;
            Transform p = transform.parent;
            return p == null ? !prefab : p.gameObject.activeInHierarchy;
        }
    }
    internal bool IsPrefab => transform.root.gameObject.prefab;
    // Lookups on a prefab asset see the objects whose own flags are on, as Unity's do.
    internal bool LookupActive => IsPrefab ? active && (transform.parent == null || transform.parent.gameObject.LookupActive) : activeInHierarchy;

    public void SetActive(bool value) {
        if (value == active) return;
        active = value;
        Engine.Refresh(transform, true);
    }

    public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

    public T GetComponent<T>() {
        foreach (Component c in components) if (c is T t) return t;
        return default;
    }
    public T[] GetComponents<T>() {
        var list = new List<T>();
        foreach (Component c in components) if (c is T t) list.Add(t);
        return list.ToArray();
    }
    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) {
        var list = new List<T>();
        Collect(transform, includeInactive, list);
        return list.ToArray();
    }
    static void Collect<T>(Transform t, bool includeInactive, List<T> list) {
        if (!includeInactive && !t.gameObject.LookupActive) return;
        foreach (Component c in t.gameObject.components) if (c is T x) list.Add(x);
        foreach (Transform child in t.children) Collect(child, includeInactive, list);
    }
    public T GetComponentInParent<T>() {
        for (Transform t = transform; t != null; t = t.parent)
            if (t.gameObject.LookupActive) {
                T x = t.gameObject.GetComponent<T>();
                if (x != null) return x;
            }
        return default;
    }

    public static GameObject Find(string name) {
        foreach (GameObject go in Engine.SceneObjects())
            if (go.name == name && go.activeInHierarchy) return go;
        return null;
    }
    public static GameObject FindGameObjectWithTag(string tag) {
        foreach (GameObject go in Engine.SceneObjects())
            if (go.tag == tag && go.activeInHierarchy) return go;
        return null;
    }
}
