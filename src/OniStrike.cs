/*
 * Strikes the actor at placement. If the hit deals damage without killing, the target is pushed
 * away along the strike direction, stopping at map edges, walls and other actors. A push of more
 * than one cell also paralyzes the target for count turns. When the striker is visible, the push
 * is animated by a coroutine run on the owning AnimatedAction; otherwise the target is moved
 * instantly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class OniStrike : GarravexAction {
	private static int MAX_DISTANCE = 3;
	private const int PUSH_STEPS_PER_CELL = 5;
	private const float TIME_PER_CELL = 0.1f;
	public Vector2 placement;
	private AnimatedAction animatedAction;
	private Dice damage;
	private int count;
	private AudioClip sfx;
	private ArrayUtil arrayUtil;
	private bool scales;
	
	public OniStrike (AnimatedAction animatedAction, Dice damage, int count, AudioClip sfx, bool scales, float duration) {
		this.animatedAction = animatedAction;
		this.damage = damage;
		this.count = count;
		this.sfx = sfx;
		this.scales = scales;
		this.duration = duration;
		arrayUtil = new ArrayUtil();
	}
	
	public override ActionResult OnPerform () {
		if (scales) {
			this.damage = new Dice(damage);
			this.damage.shift += actor.characterProgression.AbilityScalingNumber();
		}
		Level level = actor.game.level;
		Actor target = level.ActorAt(placement);
		if (target != null) {
			Attack attack = new Attack(damage.Roll(), actor.stats.ToHit());
			Attack.Info result = attack.Perform(this, actor, target);
			if (result.hit) {
				EventManager.TriggerEventOneArg("play sfx", sfx);
			}
			if (result.damage > 0) {
				// A target survives if it cannot die or if the damage is below its current hp. For
				// example, 5 damage against 5 hp means no push.
				if ((!target.status.canDie) || (result.damage < target.stats.hp.currentValue)) {
					Vector3 posA = actor.transform.position;
					Vector3 posB = target.transform.position;
					Vector3 dir = posB - posA;
					Ray ray = new Ray();
					ray.SetBorders(0, 0, level.width, level.height);
					// Draws a line from the target to the target plus three times the
					// striker-to-target offset, clipped to the level bounds and map.
					Vector2[] trajectory = ray.Restrict(
						Brezenham.MakeLine(
							posB, new Vector3(posB.x + MAX_DISTANCE * dir.x, posB.y + MAX_DISTANCE * dir.y, 0f), true
						), level.mapLayer, false
					);
					
					//if last item of trajectory is not traversible, remove it
					if (trajectory.Length > 0) {
						Vector2 lastItem = trajectory[trajectory.Length - 1];
						if (!level.mapLayer[(int) lastItem.y, (int) lastItem.x].traversable) {
							trajectory = this.arrayUtil.Sub<Vector2>(trajectory, 0, trajectory.Length - 1);
						}
					}
					
					// Cuts the path short at the first cell holding another actor.
					trajectory = ray.RestrictWithActors(trajectory, level);
					if (trajectory.Length > 0) {
						if (actor.visibility.inFov) {
							animatedAction.StartCoroutine(this.Push(target, trajectory));
							// For a 3-cell push the side effect lasts (3 + 1) * 0.1 * 2 = 0.8
							// seconds.
							EventManager.TriggerEventOneArg("side effect", (trajectory.Length + 1) * TIME_PER_CELL * 2f);
						} else {
							Vector3 initialPosition = target.transform.localPosition;
							Vector3 destination = trajectory[trajectory.Length - 1];
							actor.game.level.MoveActor(initialPosition, destination, true);
							// A one-cell push does not paralyze.
							if (trajectory.Length > 1) {
								Paralyzed paralyzed = (Paralyzed) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.PARALYZED);
								paralyzed.Init(null, count);
								target.GetComponent<ActiveEffects>().AddStatusEffect(paralyzed);
							}
						}
					}
				}
			}
		}
		return Succeed();
	}
	
	/// <summary>
	/// Slides the target cell by cell in 5 lerp steps of 0.02 seconds each. Only after the last
	/// cell is the level's record moved from the initial to the final position, and paralysis
	/// applied for pushes longer than one cell.
	/// </summary>
	public IEnumerator Push (Actor target, Vector2[] path) {
		WaitForSeconds delay = new WaitForSeconds(0.02f);
		Transform cachedTransform = target.transform;
		Vector3 initialPosition = cachedTransform.localPosition;
		int step = 0;

		Vector3 start = initialPosition;
		Vector3 destination = path[step];
		do {
			for (int pushStep = 1; pushStep <= PUSH_STEPS_PER_CELL; ++pushStep) {
				cachedTransform.localPosition = Vector3.Lerp(start, destination, (float) pushStep / PUSH_STEPS_PER_CELL);
				yield return delay;
			}
			start = destination;
			++step;
			if (step < path.Length) {
				destination = path[step];
			}
		} while (step < path.Length);

		actor.game.level.MoveActor(initialPosition, destination, true);
		if (path.Length > 1) {
			Paralyzed paralyzed = (Paralyzed) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.PARALYZED);
			paralyzed.Init(null, count);
			target.GetComponent<ActiveEffects>().AddStatusEffect(paralyzed);
		}
	}
}
