/*
 * Attacks an actor picked by its level index and, when the player can see the defender, spawns a
 * breath effect on the defender's tile, oriented to match the attack. TanukiAttackActionAnimated
 * builds this action from the first Init argument and takes its duration from the Attack
 * animation.
 */
using UnityEngine;

public class TanukiAttackAction : GarravexAction {
    public int defenderIndex;
    private GameObject steamingBreath;

    public TanukiAttackAction(int defenderIndex, GameObject steamingBreath) {
        this.defenderIndex = defenderIndex;
        this.steamingBreath = steamingBreath;
    }

    public override ActionResult OnPerform() {
        Actor defender = actor.game.level.GetActorByIndex(defenderIndex);
        if (defender == null) {
            return Fail();
        }
        // The defender's position is read before AttackAnother, so the effect appears where the
        // defender stood when the attack started.
        Vector3 defenderPos = defender.transform.position;
        actor.AttackAnother(this, defenderIndex);

        if (defender.visibility.playerVisible) {
            GameObject steamingBreathFx = GameObject.Instantiate<GameObject>(steamingBreath, defenderPos, Quaternion.identity);
            if (!actor.facingRight) {
                // Mirrors the effect horizontally when the attacker faces left.
                steamingBreathFx.transform.localScale = new Vector3(-1, 1, 1);
            }

            Vector3 diff = defenderPos - actor.transform.position;
            // A vertical offset turns the effect ±90° about z. For example, a right-facing
            // attacker with the defender above gets 90°. When diff.y is 0, no rotation is applied.
            if (diff.y > 0) {
                int angleDegrees = actor.facingRight ? 90 : -90;
                steamingBreathFx.transform.localRotation = Quaternion.AngleAxis(angleDegrees, new Vector3(0, 0, 1));
            }
            else if (diff.y < 0) {
                int angleDegrees = actor.facingRight ? -90 : 90;
                steamingBreathFx.transform.localRotation = Quaternion.AngleAxis(angleDegrees, new Vector3(0, 0, 1));    
            }

            Effect effect = steamingBreathFx.GetComponent<Effect>();
            effect.Init(actor, actor.game.level);   
        }

        return Succeed();
    }
}

public class TanukiAttackActionAnimated : AnimatedAction {
    private const string TRIGGER = "Attack";

    public GameObject steamingBreath;

    public override void Init(params object[] args) {
        animationTrigger = TRIGGER;
        // args[0] must be a boxed int holding the defender's index.
        action = new TanukiAttackAction((int)args[0], steamingBreath);
        action.duration = FindActionDuration(TRIGGER);
    }
}
