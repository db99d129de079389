/// <summary>
/// Targeting mode of the abilities aimed at any tile in sight.
/// </summary>
public static class PointTargeting {
	public enum Range {
		VISIBLE = Targeting.SPOTLIGHT_AIM
	}
}
