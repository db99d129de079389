// Stand-in for Rewired's UserDataStore and the input manager's default keyboard layout: player 0's key bindings, kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Rewired;

internal static class UserDataStore
{
    // The default layout, by action name: it goes into every keyboard map that holds the action.
    static readonly (string action, KeyCode key)[] layout = {
        ("Rest", KeyCode.Space), ("Get", KeyCode.G), ("Drop", KeyCode.D), ("Use", KeyCode.E), ("Inventory", KeyCode.I),
        ("Ability1", KeyCode.Alpha1), ("Ability2", KeyCode.Alpha2), ("Ability3", KeyCode.Alpha3),
        ("Ability4", KeyCode.Alpha4), ("Ability5", KeyCode.Alpha5), ("ToggleMap", KeyCode.M), ("ToggleLog", KeyCode.L),
        ("Zoom", KeyCode.Z), ("ToggleHelp", KeyCode.H), ("OpenInventory", KeyCode.Tab), ("CloseInventory", KeyCode.Escape),
    };

    static string FilePath => Path.Combine(Application.persistentDataPath, "bindings.txt");

    /// The default layout, then (for player 0) the bindings saved by the control mapper.
    internal static void Load(Player player) {
        foreach (var (action, key) in layout)
            foreach (InputAction a in ActionCatalog.actions.Values)
                if (a.name == action)
                    foreach (ControllerMap map in player.controllers.maps.all)
                        if (map.actions.Contains(a.id)) map.Bind(a.id, key);
        if (player.id != 0 || !File.Exists(FilePath)) return;
        // A line: map category id, action id, key name.
        foreach (string line in File.ReadAllLines(FilePath)) {
            string[] words = line.Split(' ');
            if (words.Length != 3 || !Enum.TryParse(words[2], out KeyCode key)) continue;
            foreach (ControllerMap map in player.controllers.maps.GetAllMapsInCategory(int.Parse(words[0])))
                map.Bind(int.Parse(words[1]), key);
        }
    }

    internal static void Save(Player player) {
        var lines = new List<string>();
        foreach (ControllerMap map in player.controllers.maps.all)
            foreach (ActionElementMap m in map.buttonMaps) lines.Add(map.categoryId + " " + m.actionId + " " + m.keyCode);
        File.WriteAllLines(FilePath, lines);
    }
}
