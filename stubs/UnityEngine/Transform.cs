// Stand-in for UnityEngine.Transform: position, rotation and scale in a parent/child tree.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 localPos;
    internal Quaternion localRot = Quaternion.identity;
    internal Vector3 localScl = Vector3.one;

    public Vector3 localPosition { get => localPos; set => localPos = value; }
    public Quaternion localRotation { get => localRot; set => localRot = value; }
    public Vector3 localScale { get => localScl; set => localScl = value; }
    /// <summary>
    /// Set only in this stub; Unity's localEulerAngles can also be read.
    /// </summary>
    public Vector3 localEulerAngles { set => localRot = Quaternion.Euler(value.x, value.y, value.z); }

    public Vector3 position {
        get => parentTransform == null ? localPos : parentTransform.TransformPoint(localPos);
        set => localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
    }
    internal Quaternion WorldRotation => parentTransform == null ? localRot : parentTransform.WorldRotation * localRot;
    internal Vector3 WorldScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.WorldScale, localScl);
    internal Vector3 TransformPoint(Vector3 p) => position + WorldRotation * Vector3.Scale(WorldScale, p);
    internal Vector3 InverseTransformPoint(Vector3 p) {
        Vector3 d = Quaternion.Inverse(WorldRotation) * (p - position), s = WorldScale;
        return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
    }
    static float Div(float a, float b) => b == 0 ? 0 : a / b;

    internal Transform root => parentTransform == null ? this : parentTransform.root;
    public Transform parent { get => parentTransform; set => SetParent(value, true); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// Only direct children with exactly that name are found; Unity also accepts a path such as
    /// "a/b" and descends through it, which finds nothing here.
    /// </summary>
    public Transform Find(string name) {
        foreach (Transform c in children) if (c.name == name) return c;
        return null;
    }

    public void SetParent(Transform parent) => SetParent(parent, true);
    public void SetParent(Transform parent, bool worldPositionStays) {
        Vector3 pos = position, scale = WorldScale;
        Quaternion rot = WorldRotation;
        parentTransform?.children.Remove(this);
        parentTransform = parent;
        parent?.children.Add(this);
        if (worldPositionStays) {
            position = pos;
            localRot = parent == null ? rot : Quaternion.Inverse(parent.WorldRotation) * rot;
            Vector3 ps = parent == null ? Vector3.one : parent.WorldScale;
            localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
        Engine.Refresh(this, true);
    }
    public void DetachChildren() {
        foreach (Transform c in children.ToArray()) c.SetParent(null, true);
    }
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public void SetSiblingIndex(int index) {
        // A root transform is left in place here; in Unity, roots can be reordered too.
        if (parentTransform == null) return;
        List<Transform> list = parentTransform.children;
        list.Remove(this);
        list.Insert(Mathf.Clamp(index, 0, list.Count), this);
    }
}
