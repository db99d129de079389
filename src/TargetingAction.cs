/*
 * An action that needs a target: it builds a targeting event, accepts a selection and performs
 * once confirmed or delayed.
 */
using System.Collections.Generic;

public interface TargetingAction {
	bool CanPerform(Actor actor);
	Dictionary<string, object> CreateTargetingEvent (List<IAction> actions, GameResult gameResult);
	bool OnTargetSelected (Dictionary<string, object> args);
	void OnTargetConfirmed (List<IAction> actions, GameResult gameResult);
	void OnDelayedPerform ();
	Actor GetActor ();
}
