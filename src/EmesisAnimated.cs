/// <summary>
/// Builds an Emesis action from the damage entry for the ability's current level, timed by
/// FindActionDuration for its clip.
/// </summary>
public class EmesisAnimated : AbilityAction {
	private const string CLIP_NAME = "Emesis";

	public Dice[] damage;

	public override void Init(params object[] args) {
		action = new Emesis(damage[ability.level], FindActionDuration(CLIP_NAME));
	}

	public override string FillInTheBlanks(string description, int index) {
		// Placeholder {0} is the acid damage.
		return string.Format(description, damage[index].AsString());
	}
}
