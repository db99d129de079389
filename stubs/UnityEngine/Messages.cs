// Stand-in for the engine's messaging: finds script methods by name (cached per type) for the
// life cycle, SendMessage, BroadcastMessage, Invoke and StartCoroutine(string).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

internal static class Messages
{
    static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Every instance method with that name, the most-derived class's first.
    static MethodInfo[] All(Type type, string name) {
        if (cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
        var list = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(Declared))
                if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
        return cache[(type, name)] = list.ToArray();
    }

    internal static MethodInfo Find(Type type, string name, int parameters) {
        foreach (MethodInfo m in All(type, name))
            if (m.GetParameters().Length == parameters) return m;
        return null;
    }

    // Calls the receiver on one script: with the value when it takes one of a fitting type, else without.
    static bool Call(MonoBehaviour target, string name, object value, bool hasValue) {
        MethodInfo[] all = All(target.GetType(), name);
        int i = 0;
        while (i < all.Length) {
            Type level = all[i].DeclaringType;
            MethodInfo none = null, one = null;
            for (; i < all.Length && all[i].DeclaringType == level; i++) {
                ParameterInfo[] ps = all[i].GetParameters();
                if (ps.Length == 0 && none == null) none = all[i];
                else if (ps.Length == 1 && hasValue && one == null && Fits(ps[0].ParameterType, value)) one = all[i];
            }
            if (one != null) { Engine.Invoke(one, target, new[] { value }); return true; }
            if (none != null) { Engine.Invoke(none, target, null); return true; }
        }
        return false;
    }

    static bool Fits(Type type, object value) =>
        value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);

    static bool SendTo(GameObject go, string name, object value, bool hasValue) {
        bool received = false;
        foreach (Component c in go.components.ToArray())
            if (c is MonoBehaviour mb && !mb.destroyed && Call(mb, name, value, hasValue)) received = true;
        return received;
    }

    internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
        if (!SendTo(go, name, value, hasValue) && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + name + " has no receiver!");
    }

    // The object itself and its active descendants.
    internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
        bool received = SendTo(go, name, value, hasValue);
        foreach (Transform child in go.transform.children.ToArray()) received |= Down(child, name, value, hasValue);
        if (!received && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("BroadcastMessage " + name + " has no receiver!");
    }

    static bool Down(Transform t, string name, object value, bool hasValue) {
        if (!t.gameObject.activeInHierarchy) return false;
        bool received = SendTo(t.gameObject, name, value, hasValue);
        foreach (Transform child in t.children.ToArray()) received |= Down(child, name, value, hasValue);
        return received;
    }
}
