/// <summary>
/// Its brain compares damage of the current level with the actor's own before using it.
/// </summary>
public class EvolutionAnimated : AbilityAction {
	private const string CLIP_NAME = "Evolution";

	public Dice[] damage;

	public override void Init(params object[] args) {
		action = new Evolution(damage[ability.level], FindActionDuration(CLIP_NAME));
	}

	public override string FillInTheBlanks(string description, int index) {
		// Placeholder {0} is the new damage.
		return string.Format(description, damage[index].AsString());
	}
}
