/*
 * A passive creature that rests every turn. When killed, it levels up a living killer and raises
 * wasKilled. It belongs to team 3 when its yokaiIndex matches the player monster's, and to team 2
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class HitodamaBrain : MonsterBrain
{
	public UnityEvent wasKilled;

	public override IAction GetAction() { return RestAction.defaultRest; }

	public override void OnDied(Actor killer, Attack.DamageSource damageSource)
	{
		if (killer != null && !killer.status.isDead)
			killer.SendMessage("LevelUp");

		wasKilled.Invoke();
	}

	public override int GetTeam()
	{
		if (actor.game.playerMonster.yokaiIndex == actor.yokaiIndex)
			return 3;

		return 2;
	}
}
