// A value of Constants.FACTIONS_RELATIONS.
public enum Disposition {
	FRIENDLY = 2
}
