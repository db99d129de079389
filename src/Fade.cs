/// <summary>
/// Makes the actor invisible for a number of turns.
/// </summary>
public class Fade : GarravexAction {
	private int turns;

	public Fade(int turns, float duration) {
		this.turns = turns;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		Invisible invisible = (Invisible)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.INVISIBLE);
		invisible.Init(actor, turns);
		actor.GetComponent<ActiveEffects>().AddStatusEffect(invisible);
		return Succeed();
	}
}
