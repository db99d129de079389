/// <summary>
/// Targeting modes that the ki arrow and ki waves abilities name.
/// </summary>
public static class TargetingMode {
	public enum Targeting {
		LINE = global::Targeting.LINE_AIM,
		MARGIN = global::Targeting.RADIUS_AIM
	}
}
