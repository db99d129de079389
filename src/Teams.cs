/// <summary>
/// Nests the Type enum, whose only value, Player, is 0.
/// </summary>
public class Teams {
	public enum Type {
		Player = 0
	}
}
