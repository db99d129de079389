/*
 * Builds a Smile action and allows it only when the pile at the actor's cell passes Contains(400);
 * otherwise it logs a localized reason for the player.
 */
using System;
using System.Collections.Generic;

public class SmileAnimated : AbilityAction {
	const string CLIP_NAME = "Smile";

	public override void Init(params object[] args) {
		action = new Smile(FindActionDuration(CLIP_NAME));
	}

	protected override bool OnCanPerform(bool isPlayer, Actor actor) {
		Pile corpses = actor.game.level.ItemsAt(actor.transform.position);
		if (corpses != null && corpses.Contains(400))
			return true;

		if (isPlayer) {
			EventManager.TriggerEvent("log", new Dictionary<string, object>() {
						{ "message", LocalizationManager.instance.GetLocalizedValue("smile_needs_corpses") }
			});
		}
		return false;
	}
}
