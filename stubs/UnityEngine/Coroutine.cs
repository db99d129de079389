// Stand-in for UnityEngine.Coroutine: a running coroutine, which another coroutine can wait on.
using System.Collections;

namespace UnityEngine;

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal string methodName;
    internal object waitingOn;      // what the routine last yielded
    internal double resumeAt;       // for WaitForSeconds
    internal int yieldFrame;        // the frame it last yielded in
    internal Coroutine nestedIn;    // started by yielding an IEnumerator inside this one
    internal Coroutine waiter;      // the coroutine waiting on this one
    internal bool done;
}
