/*
 * Moves the player's control from the caster into an adjacent actor. PossessAnimated picks the
 * target through direction targeting, and OnPerform transfers items, hunger and brain state, turns
 * the victim into the player and removes the caster. The victim keeps a HitodamaDeath component
 * carrying the caster's yokaiIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class Possess : GarravexAction {
	public Vector2 placement;

	public Possess(float duration)
	{
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		// OnTargetSelected only accepts an occupied tile, and the code below uses victim without a
		// null check.
		var victim = game.level.ActorAt(placement);

		victim.GetComponent<ActiveEffectsDrawer>().ReturnToNormal();
		victim.visibility.visible = false;
		victim.GetComponent<ActiveEffects>().RemoveStatusEffect(StatusEffectIndex.CHARMED);
		// isDead is set only while the SUMMONED effect is removed and is cleared right after.
		victim.status.isDead = true;

		victim.GetComponent<ActiveEffects>().RemoveStatusEffect(StatusEffectIndex.SUMMONED);
		victim.status.isDead = false;

		Shapeshifted shapeshifted = victim.GetComponentInChildren<Shapeshifted>();
		if (shapeshifted != null)
			shapeshifted.hitodamaIndex = actor.yokaiIndex;

		victim.visibility.visible = true;

		// Both actors are flagged dead while items and hunger move across, then both flags are
		// cleared.
		actor.status.isDead = true;
		victim.status.isDead = true;
		victim.GetComponent<Inventory>().AddBunchOfItems(actor.GetComponent<Inventory>().RemoveAllItems());
		victim.GetComponent<Hunger>().Sync(actor.GetComponent<Hunger>());
		actor.status.isDead = false;
		victim.status.isDead = false;
		
		game.MakeMonsterIntoPlayer(victim);
		victim.gameObject.AddComponent<HitodamaDeath>().hitodamaIndex = actor.yokaiIndex;
		victim.GetComponent<Death>().dropExp = false;

		// Both casts require PlayerBrain: the caster's brain, and the victim's brain after
		// MakeMonsterIntoPlayer.
		PlayerBrain brain = (PlayerBrain)actor.brain;
		PlayerBrain victimBrain = (PlayerBrain)victim.brain;
		victimBrain.Sync(brain);
		victimBrain.OnPositionChanged(Vector3.zero);

		// The caster leaves the level, and paths are rebuilt around the tile it vacated, before
		// its game object is destroyed.
		game.level.RemoveActor(actor);
		game.level.RegeneratePathsAroundPoint(actor.transform.position);
		actor.status.isDead = true;
		
		game.level.DirtyVisibility();
		game.level.RefreshVisibility(game.playerMonster.fov);

		EventManager.TriggerEvent("changed allegiance", new Dictionary<string, object>{
			{"actorIndex", victim.actorIndex},
			{"newTeam", victimBrain.GetTeam()}
		});
		
		Object.Destroy(actor.gameObject);
		// If the victim was the boss, a died event is raised with its actor index.
		if (game.bossActorIndex == victim.actorIndex)
			EventManager.TriggerEventOneArg("died", victim.actorIndex);

		return Succeed();
	}
}

public class PossessAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "Possess";

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		action = new Possess(FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}
	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 pos = actor.transform.position;
		int x = (int)pos.x;
		int y = (int)pos.y;
		return new Dictionary<string, object>
		{
			{ "shooter", new Vector2(x, y) },
			{ "dir", targetingPart.DirectionToClosestTarget(actor) },
			{ "range", 1 },
			{ "mode", Targeting.DIRECTION_AIM },
			{ "level", actor.game.level }
		};
	}
	public bool OnTargetSelected(Dictionary<string, object> args)
	{
		object o;
		if (args != null && args.TryGetValue("trajectory", out o)) {
			var target = ((Vector2[])o)[0];
			var victim = action.actor.game.level.ActorAt(target);
			// Empty tiles and actors carrying HitodamaBrain or HibikiBrain are refused. Unlike the
			// other wrappers, the trajectory is not stored on targetingPart.
			if (victim != null && victim.GetComponent<HitodamaBrain>() == null && victim.GetComponent<HibikiBrain>() == null) {
				((Possess)action).placement = target;
				return true;
			}
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		// Blocks 0.1 longer than the clip duration.
		gameResult.blockingTime = action.duration + 0.1f;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}
}
