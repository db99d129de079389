// Stand-in for UnityEngine.Time: a clock that advances 1/60 s each frame the host runs.
namespace UnityEngine;

public static class Time
{
    internal const int FramesPerSecond = 60;

    public static float deltaTime => 1f / FramesPerSecond;
    public static float time => (float)((double)frameCount / FramesPerSecond);
    public static int frameCount { get; internal set; }
}
