/// <summary>
/// Targeting modes that the icicle and freezing hug abilities name.
/// </summary>
public enum TargetMode {
	BowAttack = Targeting.LINE_AIM,
	Melee = Targeting.DIRECTION_AIM
}
