// Stand-in for UnityEngine.MonoBehaviour: the base of scripts, with coroutines and delayed calls.
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
    public Coroutine StartCoroutine(string methodName) =>
        Coroutines.Start(this, (IEnumerator)Messages.Find(GetType(), methodName, 0).Invoke(this, null), methodName);
    public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
    public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);
    public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
    public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

    /// <summary>
    /// A missing parameterless method is skipped silently here, where Unity logs that it couldn't
    /// be called.
    /// </summary>
    public void Invoke(string methodName, float time) =>
        Engine.Schedule(this, methodName, time, () => Messages.Find(GetType(), methodName, 0)?.Invoke(this, null));
    public void CancelInvoke() => Engine.CancelScheduled(this, null);
    public void CancelInvoke(string methodName) => Engine.CancelScheduled(this, methodName);
}
