// Stand-in for UnityEngine.Object: names, Unity null semantics, Destroy, Instantiate, lookups.
using System;

namespace UnityEngine;

public class Object
{
    static int nextId;
    internal readonly int id = ++nextId;
    internal bool destroyed;
    string objectName = "";

    // A component's name is its GameObject's.
    public string name {
        get => this is Component c && c.owner != null ? c.owner.name : objectName;
        set { if (this is Component c && c.owner != null) c.owner.name = value; else objectName = value ?? ""; }
    }
    public HideFlags hideFlags { get; set; }

    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override int GetHashCode() => id;
    public override bool Equals(object other) {
        Object o = other as Object;
        if (o == null && other != null && !(other is Object)) return false;
        return Same(this, o);
    }

    // Unity's rule: a destroyed object equals null.
    static bool Same(Object a, Object b) {
        if (a is null) return b is null || b.destroyed;
        if (b is null) return a.destroyed;
        return ReferenceEquals(a, b);
    }
    public static bool operator ==(Object a, Object b) => Same(a, b);
    public static bool operator !=(Object a, Object b) => !Same(a, b);

    public static void Destroy(Object obj) => Engine.Destroy(obj);
    public static void DestroyObject(Object obj) => Engine.Destroy(obj);
    public static void DontDestroyOnLoad(Object target) {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        // A child object marks its root here, while Unity only warns that this works for root
        // objects.
        if (go != null) go.transform.root.gameObject.dontDestroy = true;
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        (T)Cloner.Clone(original, null, false, position, rotation);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
        (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
        Cloner.Clone(original, null, false, position, rotation);

    public static Object FindObjectOfType(Type type) {
        foreach (GameObject go in Engine.SceneObjects())
            if (go.activeInHierarchy)
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
        return null;
    }
}
