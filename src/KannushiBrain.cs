/*
 * This brain's fight logic first holds it in meditation until its spirit is full. When hurt, it
 * may step aside or rest if a team-4 actor is nearby, then tries Ki Echo, Ki Stance, Mass Exorcism
 * and Ki Arrow in order. The wandering and search handlers share the meditation rule: they rest
 * while meditating, and search ends meditation once spirit is full. Wandering also has a small
 * chance to enter Ki Stance.
 */
using UnityEngine;

public class KannushiBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		int currentSpiritPower = actor.stats.sp.currentValue;
		Vector3 position = actor.transform.position;
		
		bool fullHP = actor.stats.hp.currentValue == actor.stats.hp.maximumValue;

		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		
		bool meditating = activeEffects.UnderEffect(StatusEffectIndex.MEDITATION);

		// While meditating, the actor rests until spirit reaches its maximum; then the effect is
		// removed and it goes on to choose a real action in the same turn.
		if (meditating)
		{
			if (currentSpiritPower < actor.stats.sp.maximumValue)
				return RestAction.defaultRest;
			else
			{
				activeEffects.RemoveStatusEffect(StatusEffectIndex.MEDITATION);
				activeEffects.UpdateEffects();
			}
		}

		if (!fullHP)
		{
			// steps[0] is the first cell of the line toward the target; a team-4 actor there makes
			// the actor rest instead.
			Vector2[] steps = Brezenham.MakeLine(position, target.transform.position, true);

			Actor other = actor.game.level.ActorAt(steps[0]);

			if (other != null && other.Team == 4)
				return RestAction.defaultRest;

			if (actor.status.canMove)
			{
				// Subtracting the first step gives a vector pointing away from it; when that
				// vector is axis-aligned it is reduced to unit length. For example, position (5,5)
				// with step (5,6) gives (0,-1), so the tile checked is (5,4), and a WalkAction of
				// (0,-1) is returned if a team-4 actor is there.
				Vector3 pos = position - new Vector3(steps[0].x, steps[0].y, 0);

				if (pos.x == 0 || pos.y == 0)
				{
					pos.x /= pos.x == 0 ? 1 : Mathf.Abs(pos.x);
					pos.y /= pos.y == 0 ? 1 : Mathf.Abs(pos.y);

					other = actor.game.level.ActorAt(position + pos);

					if (other != null && other.Team == 4)
						return new WalkAction(pos);
				}
			}
		}

		KiEchoAnimated kiEcho = (KiEchoAnimated) actionPool.GetAction(AbilityIndex.KI_ECHO);

		// Ki Echo is used at 1 to 2 tiles (a diagonal neighbour is about 1.41 away), or at any
		// distance while hurt.
		if ((distance > 1f && distance <= 2f) || !fullHP)
		{
			if (kiEcho.CanPerform(actor))
			{
				kiEcho.Init(TargetingPart.NOT_NEEDED);

				return kiEcho;
			}
		}

		KiStanceAnimated kiStance = (KiStanceAnimated) actionPool.GetAction(AbilityIndex.KI_STANCE);

		if (currentSpiritPower < (actor.stats.sp.maximumValue / 2) && kiStance.CanPerform(actor))
		{
			kiStance.Init();

			return kiStance;
		}

		MassExorcismAnimated massExorcism = (MassExorcismAnimated) actionPool.GetAction(AbilityIndex.MASS_EXORCISM);

		if (massExorcism.CanPerform(actor))
		{
			// Mass Exorcism is used when the target is within 3 tiles, or when its HP is at or
			// below the purge limit for the ability's level.
			if (distance < 3 || target.stats.hp.currentValue <= massExorcism.purgeLimit[massExorcism.ability.level])
			{
				massExorcism.Init();

				return massExorcism;
			}
		}

		KiArrowAnimated kiArrow = (KiArrowAnimated) actionPool.GetAction(AbilityIndex.KI_ARROW);

		// Ki Arrow needs a target more than one tile away and a clear shooting line within the
		// actor's field of view.
		if (distance > 1f && kiArrow.CanPerform(actor) && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position, actor.fov.size, actor.game.level))
		{
			kiArrow.Init(TargetingPart.NOT_NEEDED);

			return kiArrow;
		}

		return null;
	}

	public override IAction GetWanderingAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.MEDITATION))
			return RestAction.defaultRest;

		// A 5% chance per wandering turn to enter Ki Stance.
		if (Random.value < 0.05f)
		{
			KiStanceAnimated kiStance = (KiStanceAnimated) actionPool.GetAction(AbilityIndex.KI_STANCE);

			if (kiStance.CanPerform(actor))
			{
				kiStance.Init(null);

				return kiStance;
			}
		}

		return null;
	}

	public override IAction GetInSearchAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.MEDITATION))
		{
			if (actor.stats.sp.currentValue == actor.stats.sp.maximumValue)
			{
				activeEffects.RemoveStatusEffect(StatusEffectIndex.MEDITATION);
				activeEffects.UpdateEffects();
			}
			else
				return RestAction.defaultRest;
		}

		return null;
	}
}
