// Stand-in for the engine's coroutine scheduler: steps each running coroutine when what it waits on is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

internal static class Coroutines
{
    static readonly List<Coroutine> running = new List<Coroutine>();

    // Like Unity, runs the routine at once up to its first yield.
    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
        if (!owner.gameObject.activeInHierarchy) {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
        running.Add(c);
        Advance(c);
        return c;
    }

    static void Advance(Coroutine c) {
        bool more;
        try { more = c.routine.MoveNext(); }
        catch (Exception e) { Engine.LogException(e); more = false; }
        if (c.done) return;
        if (!more) { Finish(c); return; }
        object y = c.routine.Current;
        c.waitingOn = y;
        c.yieldFrame = Time.frameCount;
        // WaitForSeconds counts on the frame clock Engine.Now, so a wait ends on a whole frame and
        // no time scale changes it; Unity's WaitForSeconds waits in scaled game time.
        if (y is WaitForSeconds w) c.resumeAt = Engine.Now + w.seconds;
        else if (y is Coroutine child) child.waiter = c;
        else if (y is IEnumerator e && !(y is CustomYieldInstruction)) {
            Coroutine inner = Start(c.owner, e, null);
            c.waitingOn = inner;
            if (inner != null) { inner.nestedIn = c; if (!inner.done) inner.waiter = c; }
        }
    }

    static void Finish(Coroutine c) {
        c.done = true;
        running.Remove(c);
        if (c.waiter != null && !c.waiter.done) Advance(c.waiter);
    }

    static bool Ready(Coroutine c) {
        object y = c.waitingOn;
        if (y is WaitForEndOfFrame) return true;
        if (y is Coroutine child) return child.done;
        if (c.yieldFrame >= Time.frameCount) return false;
        if (y is WaitForSeconds) return Engine.Now + 1e-5 >= c.resumeAt;
        if (y is CustomYieldInstruction custom) return !custom.keepWaiting;
        if (y is AsyncOperation op) return op.isDone;
        return true;
    }

    // endOfFrame: the pass for coroutines waiting on WaitForEndOfFrame; otherwise all the others.
    internal static void Step(bool endOfFrame) {
        foreach (Coroutine c in running.ToArray()) {
            if (c.done || (c.waitingOn is WaitForEndOfFrame) != endOfFrame || !Ready(c)) continue;
            Advance(c);
        }
    }

    internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match) {
        foreach (Coroutine c in running.ToArray())
            if (c.owner == (object)owner && !c.done && match(c)) Kill(c);
    }

    static void Kill(Coroutine c) {
        c.done = true;
        running.Remove(c);
        foreach (Coroutine inner in running.ToArray())
            if (inner.nestedIn == c && !inner.done) Kill(inner);
    }

    internal static void Clear() => running.Clear();
}
