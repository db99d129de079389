/// <summary>
/// Replaces the actor's base damage with a stronger one.
/// </summary>
public class Evolution : GarravexAction {
	private Dice damage;

	public Evolution(Dice damage, float duration) {
		this.damage = damage;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		// A copy, so the ability's table is never changed through the actor's stats.
		actor.stats.damage = new Dice(damage);
		return Succeed();
	}
}
