// Stand-in for UnityEngine.AsyncOperation: progress of a scene load (or of a stand-in request).
namespace UnityEngine;

public class AsyncOperation : YieldInstruction
{
    internal bool done;
    internal float progressValue;

    public bool isDone => done;
    public float progress => progressValue;
    public bool allowSceneActivation { get; set; } = true;
}
