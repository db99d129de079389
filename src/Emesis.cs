using UnityEngine;

/// <summary>
/// Leaves a pool of acid on the actor's own tile; the actor itself is expected to be immune to
/// acid.
/// </summary>
public class Emesis : GarravexAction {
	private Dice damage;

	public Emesis(Dice damage, float duration) {
		this.damage = damage;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		Vector3 position = actor.transform.position;
		SlimyPool pool = (SlimyPool)EffectIndex.MakeEffect(EffectIndex.SLIMY_POOL, position);
		pool.Init(actor, damage, game.level);
		game.level.AddEffect(pool);
		return Succeed();
	}
}
