/// <summary>
/// Builds a Guard from the per-level armor, speed and turn arrays, with scaling only at MAX_LEVEL
/// and 0.1 s added to the clip duration; FillInTheBlanks formats speed, armor and turns as {0}, {1}
/// and {2}.
/// </summary>
public class GuardAnimated : AbilityAction {
	const string CLIP_NAME = "Guard";
	public int[] extraAc;
	public int[] speed;
	public int[] turns;

	public override void Init(params object[] args) {
		action = new Guard(extraAc[ability.level], speed[ability.level], turns[ability.level],
		                   ability.level == Ability.MAX_LEVEL,
		                   FindActionDuration(CLIP_NAME) + 0.1f);
	}

	public override string FillInTheBlanks(string description, int index) {
		return string.Format(description, speed[index], extraAc[index], turns[index]);
	}
}
