// Stand-in for UnityEngine.Resources: text files under Resources/ next to the program, as TextAssets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Resources
{
    /// <summary>
    /// Only these extensions load, while Unity also reads other text kinds such as .bytes or .csv,
    /// plus images, sounds and other assets.
    /// </summary>
    static readonly string[] textExtensions = { ".txt", ".xml", ".json" };
    static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

    public static T Load<T>(string path) where T : Object {
        foreach (string ext in textExtensions) {
            string file = Path.Combine(Root, path + ext);
            if (File.Exists(file)) return Asset(file) as T;
        }
        return null;
    }

    public static Object[] LoadAll(string path) {
        var list = new List<Object>();
        string dir = Path.Combine(Root, path);
        if (Directory.Exists(dir)) {
            string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                if (Array.IndexOf(textExtensions, Path.GetExtension(file)) >= 0) list.Add(Asset(file));
        }
        return list.ToArray();
    }

    static TextAsset Asset(string file) => new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
}
