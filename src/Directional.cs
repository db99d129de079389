/// <summary>
/// Side of the screen the directional pad is on (Persistence.dpad).
/// </summary>
public enum Directional {
	LEFT = 0,
	RIGHT = 1
}
