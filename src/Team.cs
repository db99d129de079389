// The default team of monsters.
public enum Team {
	WHITE = 1
}
