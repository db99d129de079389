/*
 * Spins in place. It collects every non-allied actor on the ring of squares around the actor, then
 * attacks each of them `attacks` times using the actor's own damage and to-hit. Up to three sword
 * sounds play, then the actor gains a HASTED status for `hastedCount`. The haste is applied even
 * when no enemy was adjacent.
 */
using UnityEngine;
using System.Collections.Generic;


public class Tatsumaki : GarravexAction
{
	private int attacks;
	private int hastedCount;
    private AudioClip sfx;

    public Tatsumaki(int attacks,
                    int hastedCount,
                    AudioClip sfx,
                    float duration)
	{
		this.attacks = attacks;
		this.hastedCount = hastedCount;
        this.sfx = sfx;
        this.duration = duration;
    }

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;

		// Radius 1 gives the ring of neighbouring squares, read below as rows of x and y pairs.
		int[,] waypoints = FOV.SquareBorder((int)actor.transform.position.x, (int)actor.transform.position.y, 1);
		List<Actor> targets = new List<Actor>();
		for (int i = 0, n = waypoints.GetLength(0); i < n; i++)
		{
			Actor target = level.ActorAt(new Vector3(waypoints[i, 0], waypoints[i, 1], 0));
			// Only actors whose team relation is exactly ALLIES are skipped; every other relation
			// is attacked.
			if (target == null || Constants.FACTIONS_RELATIONS[actor.brain.GetTeam(), target.brain.GetTeam()] == Mission.Relation.ALLIES )
            {
				continue;
            }
			targets.Add(target);
		}

		int toHit = actor.stats.ToHit();
		foreach (Actor target in targets)
		{
			for (int i = 0; i < attacks; i++)
			{
				// Each swing rolls the actor's base damage anew through actor.stats.Damage().
				Attack attack = new Attack(actor.stats.Damage(), toHit);
				attack.Perform(this, actor, target);
			}
		}

        const int MAX_SWORD_SFX_PER_TURN = 3;
        const float SWORD_SFX_DELAY = 0.1f;

        // The sound count is capped at three: attacks 2 gives two sounds at 0 and 0.1 seconds.
        for (int i = 0, n = Mathf.Min(MAX_SWORD_SFX_PER_TURN, attacks); i < n; i++)
        {
            string eventName = "play sfx params";

            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("sfx", sfx);
            eventData.Add("delay", SWORD_SFX_DELAY * i);

            EventManager.TriggerEvent(eventName, eventData);
        }

        StatusEffect hasted = (Hasted)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.HASTED);
        // The actor is passed as the haste's source, with hastedCount as its length.
        hasted.Init(actor, hastedCount);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(hasted);

        return Succeed();
	}
}
