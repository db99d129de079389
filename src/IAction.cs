/*
 * An action is bound to an Actor, has a cost, and is performed against the action list and a
 * GameResult.
 */
using System.Collections.Generic;

public interface IAction {
	void Bind (Actor actor);
	Actor GetActor ();
	ActionResult Perform (List<IAction> actions, GameResult gameResult);
	int Cost ();
}
