// Stand-in for UnityEngine.Events.UnityEventBase: the listener list shared by the UnityEvent classes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

[Serializable]
public abstract class UnityEventBase
{
    protected List<Delegate> listeners = new List<Delegate>();

    protected void Add(Delegate call) => listeners.Add(call);
    protected void Remove(Delegate call) => listeners.RemoveAll(d => d.Equals(call));
    protected Delegate[] Snapshot() => listeners.ToArray();

    public void RemoveAllListeners() => listeners = new List<Delegate>();

    /// For Instantiate: points each listener whose target maps to another object (its copy) at
    /// that object. The list is replaced, not changed, so a copy that shares it leaves the original alone.
    public void RebindListeners(Func<object, object> map) {
        var rebound = new List<Delegate>(listeners.Count);
        foreach (Delegate d in listeners) {
            object target = d.Target == null ? null : map(d.Target);
            rebound.Add(target == null || ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
        }
        listeners = rebound;
    }
}
