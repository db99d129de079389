using UnityEngine;

/// <summary>
/// Game-wide tables. Teams: 0 the player, 1 monsters, 2 neutral, 3 the player's allies, 4 the
/// monsters' allies.
/// </summary>
public static class Constants {
	public const int ALLIANCE = 2;

	// How team [row] regards team [column]: 0 hostile, 1 neutral, 2 allied.
	public static readonly int[,] FACTIONS_RELATIONS = {
		{2, 0, 1, 2, 0},
		{0, 2, 1, 0, 2},
		{1, 1, 2, 1, 1},
		{2, 0, 1, 2, 0},
		{0, 2, 1, 0, 2}
	};

	public static readonly Color[] FACTIONS_MINIMAP_COLOURS = {
		new Color(0f, 1f, 0f),
		new Color(1f, 0f, 0f),
		new Color(1f, 1f, 1f),
		new Color(0f, 0.6f, 1f),
		new Color(1f, 0.5f, 0f)
	};

	// Characters allowed in names.
	public static readonly string[] CHARACTERS_ENG = {
		"ABCDEFGHIJKLMNOPQRSTUVWXYZ",
		"abcdefghijklmnopqrstuvwxyz",
		"0123456789",
		" -'."
	};
}
