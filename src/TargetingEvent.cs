/// <summary>
/// Targeting mode of the abilities aimed within a radius of the actor.
/// </summary>
public static class TargetingEvent {
	public enum Mode {
		VECTOR = Targeting.RADIUS_AIM
	}
}
