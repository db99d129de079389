/*
 * Default state handler: every hook is a no-op and GetAction rests. ProcessTurn fires "wokeUp" on
 * sighting hostiles or at random. The other shown states derive from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dormant : IStateHandler, IPersistent
{
	public virtual void Init(Actor actor, IStateHandler prevState)
	{
	}

	public virtual bool ProcessTurn(Actor actor, FSM fsm)
	{
		if (actor.CanSeeHostiles())
		{
			fsm.MoveNext("wokeUp");
			return true;
		}
		// A 5% roll each turn wakes it with no hostile in sight.
		if (UnityEngine.Random.value < 0.05f)
		{
			fsm.MoveNext("wokeUp");
			return true;
		}
		return false;
	}

	public virtual IAction GetAction(ActionPool actionPool)
	{
		return RestAction.defaultRest;
	}

	public virtual void OnRegeneratePaths(Actor actor, Vector3 pos)
	{
	}

	public virtual void OnPositionChanged(Actor actor)
	{
	}

	public virtual void SaveToDictionary(Dictionary<string, object> dictionary)
	{
	}

	public virtual void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
	}

}
