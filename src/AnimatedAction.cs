using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that wraps an action with the actor's animation: Init builds the action, Perform
/// plays the trigger and the puppet's animation event runs OnDelayedPerform, which does the work.
/// </summary>
public abstract class AnimatedAction : MonoBehaviour, IAction {
	public GarravexAction action;
	public string animationTrigger;
	public ActionPool actionPool;
	public int actionIndex;
	public float duration;

	public abstract void Init (params object[] args);

	public virtual void Bind (Actor actor) {
		action.Bind(actor);
	}

	public Actor GetActor () {
		return action.actor;
	}

	public int Cost () {
		return action.Cost();
	}

	/// <summary>
	/// Out of the player's view there is no animation, so the action runs at once without blocking.
	/// </summary>
	public virtual ActionResult Perform (List<IAction> actions, GameResult gameResult) {
		if (action.actor.visibility.playerVisible) {
			gameResult.blockingTime = action.duration;
			action.actor.SaveAction(this, animationTrigger);
		}
		else {
			gameResult.blockingTime = 0f;
			OnDelayedPerform();
		}
		return action.Succeed();
	}

	public virtual void OnDelayedPerform () {
		action.OnPerform();
	}

	/// <summary>
	/// Length of the named clip, 0 if there is none. An Animator on this object (a borrowed
	/// ability's controller) comes before the owner's puppet.
	/// </summary>
	protected float FindActionDuration (string clipName) {
		Animator animator = GetComponent<Animator>();
		if (animator == null) {
			animator = actionPool.GetComponent<Actor>().puppet.animator;
		}
		foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips) {
			if (clip.name.Equals(clipName)) {
				return clip.length;
			}
		}
		return 0f;
	}
}
