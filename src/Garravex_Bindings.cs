/*
 * Four binding abilities, each split into a plain action that applies status effects when
 * performed and an animated wrapper that builds that action from per-level arrays and drives
 * targeting. Init creates the action for ability.level and hands it to a TargetingPart.
 * CreateTargetingEvent describes the aiming mode, OnTargetSelected copies the chosen trajectory
 * into the action, and OnTargetConfirmed turns the caster and sets the blocking time. Perform
 * defers to the TargetingPart. The single-target bindings roll against a chance and apply one
 * effect to whoever stands on the placement tile, while the mass binding applies two effects to
 * every non-allied actor on the chosen tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class BindingOfPeace : GarravexAction {

	/// <summary>
	/// Tile the effect lands on, set by the wrapper's OnTargetSelected from the first trajectory
	/// point.
	/// </summary>
	public Vector2 placement;

	private float chance;
	private int count;

	public BindingOfPeace(float chance, int count, float duration)
	{
		this.chance = chance;
		this.count = count;
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;
		Actor target = level.ActorAt(placement);
		// Random.value lies in [0,1], so a chance of 1 always applies and 0.25 applies on roughly
		// a quarter of casts. An empty tile or a failed roll still reports success.
		if (target != null && Random.value <= chance) {
			Pacified pacified = (Pacified)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.PACIFIED);
			// The caster is passed as the effect's source together with count.
			pacified.Init(actor, count);
			target.GetComponent<ActiveEffects>().AddStatusEffect(pacified);
		}
		return Succeed();
	}
}

public class BindingOfPeaceAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "BindHands";

	/// <summary>
	/// Per-level tables indexed by ability.level in Init and by the description index in
	/// FillInTheBlanks, so each needs an entry for every level.
	/// </summary>
	public float[] chance;
	public int[] count;

	protected override void Awake()
	{
		base.Awake();

		// Init and every targeting callback go through targetingPart, so it has to exist before
		// Init runs.
		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		// A fresh action is built on every Init, so a level change takes effect on the next Init.
		// When args is given, its first item must be a boxed int, which is passed on to SetAction.
		action = new BindingOfPeace(chance[ability.level], count[ability.level], FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}
	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 pos = actor.transform.position;
		// The cast truncates toward zero, so a position of (3.7, 2.2) becomes shooter (3, 2).
		int x = (int)pos.x;
		int y = (int)pos.y;
		// Direction aim with range 1 limits the choice to a neighbouring tile, with the initial
		// direction preset toward the closest target.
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
		if (args != null &&	args.TryGetValue("trajectory", out o)) {
			// Only the first trajectory point is used as the placement.
			targetingPart.trajectory = (Vector2[])o;
			((BindingOfPeace)action).placement = targetingPart.trajectory[0];
			return true;
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		// The sign of the x difference picks the facing: a target at x 5 against a caster at x 3
		// gives +2. Blocking time equals the clip-based duration.
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		gameResult.blockingTime = action.duration;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index)
	{
		// {0} in the description is replaced by the count for that level.
		return string.Format(description, count[index]);
	}
}








public class BindingOfSilence : GarravexAction {

	public Vector2 placement;

	private float chance;
	private int count;

	public BindingOfSilence(float chance, int count, float duration)
	{
		this.chance = chance;
		this.count = count;
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;
		Actor target = level.ActorAt(placement);
		// Same roll as BindingOfPeace, but the effect applied is Silenced.
		if (target != null && Random.value <= chance) {
			Silenced silenced = (Silenced)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SILENCED);
			silenced.Init(actor, count);
			target.GetComponent<ActiveEffects>().AddStatusEffect(silenced);
		}
		return Succeed();
	}
}

public class BindingOfSilenceAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "BindHead";

	public float[] chance;
	public int[] count;
	/// <summary>
	/// Buffer passed to VisibleHostiles on each targeting event, allocated once in Awake.
	/// </summary>
	private List<Actor> visibleHostiles;

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
		visibleHostiles = new List<Actor>();
	}
	public override void Init(params object[] args)
	{
		action = new BindingOfSilence(chance[ability.level], count[ability.level], FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}

	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 pos = actor.transform.position;
		actor.VisibleHostiles(visibleHostiles);
		// The cursor starts on the first visible hostile, or on the caster itself when none is
		// seen.
		Vector3 target = visibleHostiles.Count > 0 ? visibleHostiles[0].transform.position : pos;
		// Spotlight aim uses the caster's field of view as los instead of a fixed one-tile range,
		// and the shooter keeps its untruncated world position.
		return new Dictionary<string, object>
		{
			{ "shooter", pos },
			{ "cursor", target },
			{ "los", actor.fov },
			{ "level", actor.game.level },
			{ "mode", Targeting.SPOTLIGHT_AIM }
		};
	}
	public bool OnTargetSelected(Dictionary<string, object> args)
	{
		object o;
		if (args != null &&	args.TryGetValue("trajectory", out o)) {
			targetingPart.trajectory = (Vector2[])o;
			// An empty trajectory is rejected and placement keeps its previous value.
			if (targetingPart.trajectory.Length > 0) {
				((BindingOfSilence)action).placement = targetingPart.trajectory[0];
				return true;
			}
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		gameResult.blockingTime = action.duration;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index)
	{
		return string.Format(description, count[index]);
	}
}







public class BindingOfStasis : GarravexAction {

	public Vector2 placement;

	private float chance;
	private int count;

	public BindingOfStasis(float chance, int count, float duration)
	{
		this.chance = chance;
		this.count = count;
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;
		Actor target = level.ActorAt(placement);
		if (target != null && Random.value <= chance) {
			Immobilized immobilized = (Immobilized)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.IMMOBILIZED);
			// Immobilized is initialised with the count only, with no source actor.
			immobilized.Init(count);
			target.GetComponent<ActiveEffects>().AddStatusEffect(immobilized);
		}
		return Succeed();
	}
}

public class BindingOfStasisAnimated : AbilityAction, TargetingAction, ActionExporter {
	private const string CLIP_NAME = "BindLegs";

	public float[] chance;
	public int[] count;

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		action = new BindingOfStasis(chance[ability.level], count[ability.level], FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}

	/// <summary>
	/// Builds an independent action at the given position, with count raised by extension; for
	/// example, count 2 with extension 1 gives 3. Chance and duration match the current level.
	/// </summary>
	public GarravexAction ExportAction(Vector2 position, int extension)
	{
		return new BindingOfStasis(chance[ability.level], count[ability.level] + extension, FindActionDuration(CLIP_NAME)) { placement = position };
	}

	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 pos = actor.transform.position;
		int x = (int)pos.x;
		int y = (int)pos.y;
		var dict = new Dictionary<string, object>
		{
			{ "shooter", new Vector2(x, y) },
			{ "dir", targetingPart.DirectionToClosestTarget(actor) },
			{ "range", 1 },
			{ "mode", Targeting.DIRECTION_AIM },
			{ "level", actor.game.level }
		};
		return dict;
	}
	public bool OnTargetSelected(Dictionary<string, object> args)
	{
		object o;
		if (args != null &&	args.TryGetValue("trajectory", out o)) {
			targetingPart.trajectory = (Vector2[])o;
			((BindingOfStasis)action).placement = targetingPart.trajectory[0];
			return true;
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		gameResult.blockingTime = action.duration;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}
}








public class UltimateBinding : GarravexAction {

	/// <summary>
	/// Every tile returned by the radius aim; this is the same array reference held by the
	/// targeting part.
	/// </summary>
	public Vector2[] trajectory;

	private int count;

	public UltimateBinding(int count, float duration)
	{
		this.count = count;
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;
		Actor target;
		for (int index = 0; index < trajectory.Length; index++) {
			target = level.ActorAt(trajectory[index]);
			// Skips empty tiles and actors whose team relation to the caster is ALLIANCE. No
			// chance roll is made here.
			if (target != null && Constants.FACTIONS_RELATIONS[actor.brain.GetTeam(), target.brain.GetTeam()] != Constants.ALLIANCE) {
				ActiveEffects effects = target.GetComponent<ActiveEffects>();

				Pacified pacified = (Pacified)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.PACIFIED);
				pacified.Init(actor, count);
				effects.AddStatusEffect(pacified);

				// Both effects use the same count and the caster as source.
				Silenced silenced = (Silenced)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SILENCED);
				silenced.Init(actor, count);
				effects.AddStatusEffect(silenced);
			}
		}
		return Succeed();
	}
}

public class UltimateBindingAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "MassBinding";

	/// <summary>
	/// Radius per level, shown as {1} in the description.
	/// </summary>
	public int[] effectRadius;
	public int[] count;

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		action = new UltimateBinding(count[ability.level], FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}

	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 pos = actor.transform.position;
		// Radius aim around the caster, with range taken from effectRadius and reflective turned
		// off.
		var dict = new Dictionary<string, object>
		{
			{ "shooter", new Vector2(pos.x, pos.y) },
			{ "los", action.actor.fov },
			{ "range", effectRadius[ability.level] },
			{ "mode", Targeting.RADIUS_AIM },
			{ "level", actor.game.level },
			{ "reflective", false }
		};
		return dict;
	}
	public bool OnTargetSelected(Dictionary<string, object> args)
	{
		object o;
		if (args != null &&	args.TryGetValue("trajectory", out o)) {
			targetingPart.trajectory = (Vector2[])o;
			((UltimateBinding)action).trajectory = targetingPart.trajectory;
			return true;
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		// Unlike the single-target bindings, the caster's facing is left unchanged.
		gameResult.blockingTime = action.duration;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index)
	{
		return string.Format(description, count[index], effectRadius[index]);
	}
}
