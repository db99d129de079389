// Stand-in for the engine's Instantiate: copies a GameObject tree by Unity's serialization rules,
// pointing references into the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

/// <summary>
/// Value types, structs included, are copied whole here, whether [Serializable] or not, and object
/// references inside them are not pointed at the copies; Unity copies only a serializable struct's
/// serialized fields, remapping such references, and does not serialize other structs.
/// </summary>
internal static class Cloner
{
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Assembly engine = typeof(Object).Assembly;
    static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) {
        GameObject source = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>();
        Engine.Build(() => {
            GameObject copy = CopyTree(source.transform, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            copy.name = source.name + "(Clone)";
            Transform t = copy.transform, s = source.transform;
            if (parent == null || worldPositionStays) {
                t.localPos = s.position;
                t.localRot = s.WorldRotation;
            }
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.localRot = parent == null ? rotation.Value : Quaternion.Inverse(parent.WorldRotation) * rotation.Value;
        });
        return map[original];
    }

    static GameObject CopyTree(Transform source, Dictionary<Object, Object> map) {
        GameObject from = source.gameObject;
        var go = new GameObject(from.name) { tag = from.tag, layer = from.layer };
        go.active = from.active;
        map[from] = go;
        foreach (Component c in from.components) {
            if (c is Transform) continue;
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
            Engine.Attach(go, copy);
            map[c] = copy;
        }
        Transform t = source is RectTransform ? Engine.MakeRect(go) : go.transform;
        t.localPos = source.localPos;
        t.localRot = source.localRot;
        t.localScl = source.localScl;
        if (source is RectTransform sr) {
            var r = (RectTransform)t;
            r.sizeDelta = sr.sizeDelta;
            r.pivot = sr.pivot;
            r.anchorMin = sr.anchorMin;
            r.anchorMax = sr.anchorMax;
        }
        map[source] = t;
        foreach (Transform child in source.children) {
            Transform ct = CopyTree(child, map).transform;
            ct.parentTransform = t;
            t.children.Add(ct);
        }
        return go;
    }

    // Script fields: public or [SerializeField]; engine stand-ins: all their fields. Never static,
    // readonly or [NonSerialized] ones.
    static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map) {
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
            bool all = t.Assembly == engine;
            foreach (FieldInfo f in t.GetFields(Declared)) {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (TryCopy(f.GetValue(from), f.FieldType, map, f.GetValue(to), out object value)) f.SetValue(to, value);
            }
        }
    }

    // A plain class is copied into the instance the new object's constructor already made (so its
    // non-serialized fields keep their initial values, as with Unity), else into a new one.
    static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, object existing, out object result) {
        result = value;
        if (typeof(Object).IsAssignableFrom(type)) {
            if (value is Object o && map.TryGetValue(o, out Object copy)) result = copy;
            return true;
        }
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
        if (type.IsArray) {
            Type element = type.GetElementType();
            if (type.GetArrayRank() != 1 || !Copyable(element)) return false;
            if (value == null) return true;
            var from = (Array)value;
            Array to = Array.CreateInstance(element, from.Length);
            for (int i = 0; i < from.Length; i++) {
                TryCopy(from.GetValue(i), element, map, null, out object e);
                to.SetValue(e, i);
            }
            result = to;
            return true;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
            Type element = type.GetGenericArguments()[0];
            if (!Copyable(element)) return false;
            if (value == null) return true;
            var to = (IList)Activator.CreateInstance(type);
            foreach (object item in (IList)value) {
                TryCopy(item, element, map, null, out object e);
                to.Add(e);
            }
            result = to;
            return true;
        }
        if (!Copyable(type)) return false;
        // A null value stays null in the copy here; Unity's serializer does not keep null for a
        // [Serializable] class field and gives the copy a new default instance.
        if (value == null) return true;
        if (value is UnityEventBase ev) {
            var copy = (UnityEventBase)memberwiseClone.Invoke(ev, null);
            copy.RebindListeners(x => x is Object o && map.TryGetValue(o, out Object c) ? c : x);
            result = copy;
            return true;
        }
        object plain = existing != null && existing.GetType() == value.GetType() ? existing
            : type.GetConstructor(Declared, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        CopyFields(value, plain, type, map);
        result = plain;
        return true;
    }

    // What Unity serializes: engine objects, plain values, one-dimensional arrays and List<T> of
    // those, and non-generic, non-abstract [Serializable] classes outside the .NET library.
    internal static bool Copyable(Type type) {
        if (typeof(UnityEventBase).IsAssignableFrom(type)) return !type.IsAbstract;
        if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType) return true;
        if (type.IsArray) return type.GetArrayRank() == 1 && Copyable(type.GetElementType());
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(type.GetGenericArguments()[0]);
        return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
    }
}
