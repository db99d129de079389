// Stand-in for the game's score server: stores posted records in the data folder and answers ranking queries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

internal static class ScoreServer
{
    static string FilePath => Path.Combine(Application.persistentDataPath, "score-server.csv");

    /// The answer to a request (form fields for a post, null for a get), or null when no such server
    /// answers (a network error). Only the script name of the URL's path counts; nothing goes out.
    internal static byte[] Answer(string url, Dictionary<string, string> form) {
        string[] parts = url.Split('?');
        string script = parts[0].Substring(parts[0].LastIndexOf('/') + 1);
        var query = new Dictionary<string, string>();
        if (parts.Length > 1)
            foreach (string pair in parts[1].Split('&')) {
                string[] kv = pair.Split('=');
                query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        if (script == "add_record.php" && form != null) return AddRecord(form);
        if (script == "records.php") return Records(query);
        return null;
    }

    // A line a record: time posted (UTC ticks), yokai index, score, name (last, so it may hold commas).
    static byte[] AddRecord(Dictionary<string, string> form) {
        string line = string.Join(",", DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture), form["yid"], form["score"], form["name"]);
        File.AppendAllText(FilePath, line + "\n", Encoding.UTF8);
        return new byte[0];
    }

    /// type daily, weekly or all_time (the last day, the last 7 days, always), optionally one yid:
    /// "yid,name,score" a line, highest score first, earlier first among equal scores.
    static byte[] Records(Dictionary<string, string> query) {
        query.TryGetValue("type", out string type);
        query.TryGetValue("yid", out string yid);
        long since = type == "daily" ? DateTime.UtcNow.AddDays(-1).Ticks : type == "weekly" ? DateTime.UtcNow.AddDays(-7).Ticks : 0;
        var records = new List<string[]>();
        if (File.Exists(FilePath))
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8)) {
                string[] f = line.Split(new[] { ',' }, 4);
                if (f.Length == 4 && long.Parse(f[0], CultureInfo.InvariantCulture) >= since && (yid == null || f[1] == yid)) records.Add(f);
            }
        var answer = new StringBuilder();
        foreach (string[] f in records.OrderByDescending(f => long.Parse(f[2], CultureInfo.InvariantCulture)))
            answer.Append(f[1]).Append(',').Append(f[3]).Append(',').Append(f[2]).Append('\n');
        return Encoding.UTF8.GetBytes(answer.ToString());
    }
}
