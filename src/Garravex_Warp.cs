/*
 * Warp moves the caster to a random unoccupied tile. WarpAnimated finds those tiles in
 * OnCanPerform and stores them on the action, so openSpace is filled only when that check runs
 * after Init has created the action.
 */
using System.Collections.Generic;
using UnityEngine;

public class Warp : GarravexAction {

	public List<Vec2d> openSpace;

	public Warp(float duration)
	{
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		// Random.Range with ints excludes the upper bound, so any index from 0 to Count-1 can be
		// drawn.
		Vector3 destination = openSpace[Random.Range(0, openSpace.Count)].ToVector3();
		// Visibility is marked dirty before the move, and paths are rebuilt around the new tile
		// afterwards.
		game.level.DirtyUnitVisibility();
		actor.SetPosition(destination, true);
		game.level.RegeneratePathsAroundPoint(destination);
		if (actor.visibility.playerVisible)
			game.level.RefreshVisibility(game.playerMonster.fov);
		return Succeed();
	}
}

public class WarpAnimated : AbilityAction {
	private const string CLIP_NAME = "BindLegs";

	public override void Init(params object[] args)
	{
		action = new Warp(FindActionDuration(CLIP_NAME));
	}
	protected override bool OnCanPerform(bool isPlayer, Actor actor)
	{
		Level level = actor.game.level;
		// Recomputed on every check. An empty list blocks the warp and logs only for the player.
		List<Vec2d> destination = PathFinder.FindUnoccupiedSpace(level, actor, new Vec2d(actor.transform.position));
		if (destination.Count == 0) {
			if (isPlayer) {
				EventManager.TriggerEvent("log", new Dictionary<string, object>{
					{"message", LocalizationManager.instance.GetLocalizedValue("no_space")}
				});
			}
			return false;
		}
		else {
			if (action != null)
				((Warp)action).openSpace = destination;
		}
		return true;
	}
}
