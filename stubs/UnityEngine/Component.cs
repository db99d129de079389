// Stand-in for UnityEngine.Component: a part of a GameObject, with lookups and messages by name.
namespace UnityEngine;

public class Component : Object
{
    internal GameObject owner;

    public GameObject gameObject => owner;
    public Transform transform => owner.transform;

    public T GetComponent<T>() => owner.GetComponent<T>();
    public T[] GetComponents<T>() => owner.GetComponents<T>();
    public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

    public void SendMessage(string methodName) => Messages.Send(owner, methodName, null, false, SendMessageOptions.RequireReceiver);
    public void SendMessage(string methodName, object value) => Messages.Send(owner, methodName, value, true, SendMessageOptions.RequireReceiver);
    public void SendMessage(string methodName, SendMessageOptions options) => Messages.Send(owner, methodName, null, false, options);
    public void SendMessage(string methodName, object value, SendMessageOptions options) => Messages.Send(owner, methodName, value, true, options);
    public void BroadcastMessage(string methodName, SendMessageOptions options) => Messages.Broadcast(owner, methodName, null, false, options);
    public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Messages.Broadcast(owner, methodName, value, true, options);
}
