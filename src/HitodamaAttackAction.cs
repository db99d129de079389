/*
 * Never attacks: Perform logs a localized message and returns Fail through the shared default rest
 * action set in Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class HitodamaAttackAction : AnimatedAction {
	public HitodamaAttackAction() {}

	public override void Init(params object[] args)
	{
		action = RestAction.defaultRest;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		EventManager.TriggerEvent("log", new Dictionary<string, object>{
			{"message", LocalizationManager.instance.GetLocalizedValue("hitodama_attack")}
		});
		return action.Fail();
	}
}
