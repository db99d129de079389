/*
 * Damages each actor in the user's field of view once for every wall bordering that actor's cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wallpress : GarravexAction {
	Dice damage;
	bool scales;

	public Wallpress(Dice damage, bool scales, float duration) {
		this.damage = damage;
		this.scales = scales;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		// At max level, the scaling number shifts a newly built Dice.
		if (scales) {
			damage = new Dice(damage);
			damage.shift += actor.characterProgression.AbilityScalingNumber();
		}
		Level level = actor.game.level;
		List<Actor> victims = actor.ActorsInFov();
		foreach (Actor victim in victims) {
			Vector3 vpos = victim.transform.position;
			Vec2d vposi = new Vec2d(vpos);
			// Victims standing in a wall cell are skipped.
			if (level.mapLayer[vposi.y, vposi.x].wall)
				continue;
			foreach (Vec2d dir in SquareGrid.DIRS) {
				// Each wall neighbor in DIRS brings its own log line and attack roll, so two
				// adjacent walls mean two hits.
				if (level.mapLayer[dir.y + vposi.y, dir.x + vposi.x].wall) {
					EventManager.TriggerEvent("log", new Dictionary<string, object>() {
						{ "message", LocalizationManager.instance.GetLocalizedValue("wallpress_result") }
					});
					Attack attack = new Attack(damage.Roll(), Attack.MAX_TO_HIT);
					attack.Perform(this, actor, victim);
				}
			}
		}
		return Succeed();
	}
}
