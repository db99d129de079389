/// <summary>
/// Decision maker for an actor: it has a name and a team, supplies actions for fighting, searching
/// and wandering, and receives death, kill and FSM state callbacks.
/// </summary>
public interface IBrain {
	string GetName ();
	IAction GetAction ();
	bool NeedsInput ();
	int GetTeam ();
	void SetTeam (int newTeam);
	void OnDied (Actor killer, Attack.DamageSource damageSource);
	void OnKilled (IAction action, Actor victim);
	void SetFsmState (IStateHandler state, string stateCode);
	IAction GetInFightAction (Actor target);
	IAction GetInSearchAction ();
	IAction GetWanderingAction ();
	bool IsPlayer ();
    void SetFsm (FSM fsm);
    void SetNextAction (IAction action);
}
