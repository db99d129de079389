using System;
using System.Collections.Generic;

/// <summary>
/// Lifetime records shown in the mortuary. Each counter pairs an id with its count (x = yokai or
/// item id, y = count); Persistence.LoadStats lists every known id, so ids never met keep y = 0.
/// </summary>
[Serializable]
public class Stats {
    public const int MAX_ENDINGS = 10;

    public int maxFloorReached;
    public int maxDamagePerTurn;
    public int maxKillsPerTurn;
    public int totalKills;
    public int corpsesBuried;
    public int sakeEnjoyed;
    public List<Vector2is> creaturesVanquished = new List<Vector2is>();
    public List<Vector2is> foodConsumed = new List<Vector2is>();
    public List<Vector2is> powdersConsumed = new List<Vector2is>();
    public List<Vector2is> corpsesConsumed = new List<Vector2is>();
    public List<Vector2is> amuletsCollected = new List<Vector2is>();

    /// <summary>
    /// Best runs first, at most MAX_ENDINGS.
    /// </summary>
    public List<Ending> endings = new List<Ending>();

    public void BumpUpCounter(List<Vector2is> counter, int index) {
        for (int i = 0; i < counter.Count; i++) {
            if (counter[i].x == index) {
                counter[i] = new Vector2is(index, counter[i].y + 1);
                return;
            }
        }
        counter.Add(new Vector2is(index, 1));
    }

    /// <summary>
    /// Inserts the ending by score, after any with the same score, and drops what falls past
    /// MAX_ENDINGS. Returns its 0-based rank, or -1 when it did not place.
    /// </summary>
    public int AddEnding(Ending ending) {
        int rank = 0;
        while (rank < endings.Count && endings[rank].score >= ending.score) {
            rank++;
        }
        if (rank >= MAX_ENDINGS) {
            return -1;
        }
        endings.Insert(rank, ending);
        if (endings.Count > MAX_ENDINGS) {
            endings.RemoveRange(MAX_ENDINGS, endings.Count - MAX_ENDINGS);
        }
        return rank;
    }

    /// <summary>
    /// One finished run. The difficulty values equal the global Ending.NORMAL and Ending.EASY,
    /// which colour the row.
    /// </summary>
    [Serializable]
    public class Ending {
        public const int NORMAL = 0;
        public const int EASY = 1;

        public int score;
        public int yokaiIndex;
        public string nickname;
        public int level;
        public string result;
        public string date;
        public int difficultyMode;

        public Ending(int score, int yokaiIndex, string nickname, int level, string result, string date, int difficultyMode) {
            this.score = score;
            this.yokaiIndex = yokaiIndex;
            this.nickname = nickname;
            this.level = level;
            this.result = result;
            this.date = date;
            this.difficultyMode = difficultyMode;
        }
    }
}
