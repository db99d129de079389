using System;

/// <summary>
/// Serializable pair of ints; in Stats counters x is a yokai or item id and y its count.
/// </summary>
[Serializable]
public struct Vector2is {
    public int x;
    public int y;

    public Vector2is(int x, int y) {
        this.x = x;
        this.y = y;
    }
}
