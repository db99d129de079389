using System.Collections.Generic;

/// <summary>
/// The railgun beam on screen. Every actor in its path takes the full damage at once; the beam's
/// animation ends it.
/// </summary>
public class AuraBeam : Effect {
    public void Init(Actor actor, List<Actor> targets, int damage, Level level) {
        base.Init(actor, level);
        int toHit = actor.stats.ToHit();
        foreach (Actor target in targets) {
            Attack attack = new Attack(damage, toHit, true);
            attack.Perform(null, actor, target);
        }
    }
}
