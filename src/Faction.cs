/// <summary>
/// NEUTRAL matches team 2 in the Constants faction tables.
/// </summary>
public enum Faction {
	NONE = 0,
	NEUTRAL = 2
}
