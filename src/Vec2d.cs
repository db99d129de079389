/*
 * Integer grid coordinate with equality and hashing on both fields, distance helpers and
 * conversion to and from Unity vectors.
 */
using System;
using UnityEngine;

/// <summary>
/// 2D int vector with equality
/// </summary>
public struct Vec2d : IEquatable<Vec2d> {
    public int x;
    public int y;

    /// <summary>
    /// '0' vector
    /// </summary>
    public static Vec2d zero;

    static Vec2d() {
        zero = new Vec2d(0, 0);
    }

    public Vec2d (int x, int y)
    {
        this.x = x;
        this.y = y;
    }
	
	/// <summary>
	/// The int cast truncates toward zero and drops z, so (1.7, -1.7, 5) becomes (1, -1).
	/// </summary>
	public Vec2d (Vector3 vector) {
		x = (int)vector.x;
		y = (int)vector.y;
	}
	
	public void FillWith (Vector3 vector) {
		x = (int)vector.x;
		y = (int)vector.y;
	}
	
	public Vector3 ToVector3 () {
		return new Vector3 (x, y, 0);
	}

    /// <summary>
    /// Integer squared distance, for comparisons without a square root: (0,0) to (3,4) gives 25,
    /// where Distance gives 5.
    /// </summary>
    public static int SquareDistance (Vec2d a, Vec2d b) {
        return (b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y);
    }

    public static float Distance (Vec2d a, Vec2d b)
    {
        return Mathf.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
    }

	public static bool operator == (Vec2d first, Vec2d second) {
		return first.Equals (second);
	}

	public static bool operator != (Vec2d first, Vec2d second) {
		return !first.Equals (second);
	}

    public bool Equals(Vec2d other)
    {
        return x == other.x && y == other.y;
    }

    public override int GetHashCode() {
        unchecked // Overflow is fine, just wrap
        {
            // Horrible Magic Numbers galore
            int hash = 17;
            // Example: (1, 2) hashes to (17*23+1)*23+2 = 9018.
            hash = hash * 23 + x.GetHashCode();
            hash = hash * 23 + y.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// A boxed value of any other type, or null, is never equal.
    /// </summary>
    public override bool Equals(object other)
    {
        // Check for correct type and call type specific Equals
        if (other is Vec2d) return Equals((Vec2d)other);
        else return false;
    }
}
