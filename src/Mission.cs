public class Mission {
	// Values of Constants.FACTIONS_RELATIONS, as ints.
	public static class Relation {
		public const int ALLIES = 2;
	}
}
