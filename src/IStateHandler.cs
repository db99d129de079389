/*
 * An FSM state that is initialised with the previous state, runs turns and supplies actions.
 */
using UnityEngine;

public interface IStateHandler {
	void Init (Actor actor, IStateHandler prevState);
	bool ProcessTurn (Actor actor, FSM fsm);
	IAction GetAction (ActionPool actionPool);
    void OnRegeneratePaths(Actor actor, Vector3 pos);
    void OnPositionChanged(Actor actor);
}
