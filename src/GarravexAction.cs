using System.Collections.Generic;

/// <summary>
/// Base of the plain actions. Perform blocks the game for duration seconds and runs OnPerform.
/// </summary>
public abstract class GarravexAction : IAction {
	public Actor actor;
	public float duration;

	protected Game game;
	protected GameResult gameResult;

	/// <summary>
	/// Shared instances such as RestAction.defaultRest are bound again to every actor that uses
	/// them.
	/// </summary>
	public virtual void Bind (Actor actor) {
		this.actor = actor;
		this.game = actor.game;
	}

	public Actor GetActor () {
		return actor;
	}

	public virtual ActionResult Perform (List<IAction> actions, GameResult gameResult) {
		this.gameResult = gameResult;
		gameResult.blockingTime = duration;
		return OnPerform();
	}

	public virtual int Cost () {
		return Energy.ACTION_COST;
	}

	public abstract ActionResult OnPerform ();

	public ActionResult Succeed () {
		return ActionResult.SUCCESS;
	}

	public ActionResult Fail () {
		return ActionResult.FAILURE;
	}

	/// <summary>
	/// The game performs the alternative without binding it, so it is bound to this actor here.
	/// </summary>
	protected ActionResult Alternate (IAction alternative) {
		alternative.Bind(actor);
		return new ActionResult(alternative);
	}

	protected static void Destroy (UnityEngine.Object o) {
		UnityEngine.Object.Destroy(o);
	}
}
