/// <summary>
/// Builds a Fade action from the turns entry for the ability's current level, timed by
/// FindActionDuration for its clip.
/// </summary>
public class FadeAnimated : AbilityAction {
	private const string CLIP_NAME = "Fade";

	public int[] turns;

	public override void Init(params object[] args) {
		action = new Fade(turns[ability.level], FindActionDuration(CLIP_NAME));
	}

	public override string FillInTheBlanks(string description, int index) {
		// Placeholder {0} is the number of invisible turns.
		return string.Format(description, turns[index]);
	}
}
