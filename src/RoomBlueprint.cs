using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hand-made room, read from a text file under Resources/Blueprints:
///   name: shrine
///   minLevel: 2
///   legend: A decor 13 | S effect 21 | k item 101 | m monster 5
///   map:
///   .......
///   ..A.S..
/// In the map (top row first) '.' is floor, '#' a wall inside the room, and a legend character a
/// floor tile with that decor, effect, item or monster on it. The map's size is the room's; it
/// must be at most 9 wide and 6 tall, with floor all along its edge, where corridors come in.
/// </summary>
public class RoomBlueprint {
	public string name;
	public int minLevel;
	public int width;
	public int height;
	// Rows of the map, top first.
	public string[] map;

	Dictionary<char, string> kinds = new Dictionary<char, string>();
	Dictionary<char, int> indices = new Dictionary<char, int>();

	public static RoomBlueprint Load(string text) {
		RoomBlueprint blueprint = new RoomBlueprint();
		List<string> rows = new List<string>();
		bool inMap = false;
		foreach (string textLine in text.Split('\n')) {
			string line = textLine.TrimEnd();
			if (inMap) {
				if (line.Length > 0) {
					rows.Add(line);
				}
				continue;
			}
			int colon = line.IndexOf(':');
			if (colon < 0) {
				continue;
			}
			string key = line.Substring(0, colon).Trim();
			string value = line.Substring(colon + 1).Trim();
			if (key == "name") {
				blueprint.name = value;
			} else if (key == "minLevel") {
				blueprint.minLevel = int.Parse(value);
			} else if (key == "legend") {
				foreach (string entry in value.Split('|')) {
					string[] parts = entry.Split(new char[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);
					blueprint.kinds[parts[0][0]] = parts[1];
					blueprint.indices[parts[0][0]] = int.Parse(parts[2]);
				}
			} else if (key == "map") {
				inMap = true;
			}
		}
		blueprint.map = rows.ToArray();
		blueprint.height = rows.Count;
		blueprint.width = rows[0].Length;
		return blueprint;
	}

	/// <summary>
	/// Puts the contents into the room carved for this blueprint. Decor goes in every time the floor
	/// is built; effects, items and monsters only on a new floor, since a reloaded floor gets them
	/// back from its snapshot.
	/// </summary>
	public void Fill(Game game, Level level, Cell cell, bool newLevel, int levelIndex) {
		for (int row = 0; row < height; row++) {
			for (int col = 0; col < width; col++) {
				char c = map[row][col];
				string kind;
				if (!kinds.TryGetValue(c, out kind)) {
					continue;
				}
				int index = indices[c];
				Vector3 position = new Vector3(cell.left + col, cell.top - 1 - row, 0);
				if (kind == "decor") {
					level.AddDecor(DecorIndex.MakeDecor(index, position));
				} else if (!newLevel) {
					continue;
				} else if (kind == "effect") {
					Effect effect = EffectIndex.MakeEffect(index, position);
					effect.Init(null, level);
					level.AddEffect(effect);
				} else if (kind == "item") {
					level.AddItem(ItemIndex.MakeItem(index, position));
				} else if (kind == "monster") {
					Actor actor = YokaiIndex.MakeYokai(index);
					actor.characterProgression.SetLevel(levelIndex);
					actor.InitOnLevel(game, level, position);
				}
			}
		}
	}
}
