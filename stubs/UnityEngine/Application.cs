// Stand-in for UnityEngine.Application: a desktop player; the data folder comes from GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine;

public static class Application
{
    internal static bool quitRequested;

    public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
    public static bool isMobilePlatform => false;
    public static bool isPlaying => true;
    public static string version => "1.0";
    public static int targetFrameRate { get; set; } = -1;

    public static string persistentDataPath {
        get {
            string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// Only sets a flag in this stub, unlike Unity, which closes the player.
    /// </summary>
    public static void Quit() => quitRequested = true;
}
