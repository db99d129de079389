/*
 * Wraps YukiOnnaAttackAction with the Attack trigger. args[0] must hold the defender index as an
 * int, and the duration is looked up by that trigger.
 */
using UnityEngine;

public class YukiOnnaAttackActionAnimated : AnimatedAction {

	const string TRIGGER = "Attack";

	public GameObject freezingBreath;

	public override void Init(params object[] args) {
		animationTrigger = TRIGGER;
		action = new YukiOnnaAttackAction ((int)args [0], freezingBreath);
		action.duration = FindActionDuration (TRIGGER);
	}
}
