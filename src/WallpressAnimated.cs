/// <summary>
/// Builds a Wallpress from the level's damage, with scaling only at MAX_LEVEL, and formats that
/// damage as {0}.
/// </summary>
public class WallpressAnimated : AbilityAction {
	const string CLIP_NAME = "WallPress";
	public Dice[] damage;

	public override void Init(params object[] args) {
		action = new Wallpress(damage[ability.level], ability.level == Ability.MAX_LEVEL,
		                                FindActionDuration(CLIP_NAME));
	}

	public override string FillInTheBlanks(string description, int index) {
		return string.Format(description, damage[index].AsString());
	}
}
