// Stand-in for UnityEngine.Random: a deterministic xorshift128 generator, seeded from GAME_SEED.
using System;

namespace UnityEngine;

public static class Random
{
    [Serializable]
    public struct State
    {
        [SerializeField] internal uint s0, s1, s2, s3;
    }

    static State current;

    static Random() { Reseed(); }

    internal static void Reseed() {
        int seed;
        // Unity seeds from the clock, so its runs differ; here each run repeats unless GAME_SEED
        // gives another number.
        InitState(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out seed) ? seed : 12345);
    }

    public static State state { get => current; set => current = value; }

    public static void InitState(int seed) {
        current.s0 = (uint)seed;
        current.s1 = current.s0 * 1812433253u + 1;
        current.s2 = current.s1 * 1812433253u + 1;
        current.s3 = current.s2 * 1812433253u + 1;
    }

    static uint Next() {
        uint t = current.s0 ^ (current.s0 << 11);
        current.s0 = current.s1; current.s1 = current.s2; current.s2 = current.s3;
        current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
        return current.s3;
    }

    // In [0, 1], both ends included.
    public static float value => (Next() & 0x7FFFFF) / 8388607f;

    public static float Range(float min, float max) => min + (max - min) * value;
    // min included, max excluded (when min > max: max excluded, min included).
    public static int Range(int min, int max) {
        if (min == max) return min;
        if (min < max) return (int)(min + Next() % (uint)((long)max - min));
        return (int)(min - Next() % (uint)((long)min - max));
    }
}
