/*
 * Smoke on one tile that blocks sight while it lasts and, when its creator stands in it, gives
 * that creator the enveloped-in-smoke status with an evasion bonus. Both Init overloads mark the
 * tile opaque, and the finish hook makes it transparent again, asks the level to recompute
 * visibility and raises "smoke cleared" with the position. A lifeSpan of -1 means turns never end
 * it.
 */
using System.Collections.Generic;

public class SmokeCloud : Effect {
    private int bonusEvasion;

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        lifeSpan = -1;
        bonusEvasion = 1;
        // The map layer is indexed [y, x], and the position is truncated to tile coordinates.
        TileMetaInfo tile = level.mapLayer[(int) transform.position.y, (int) transform.position.x];
        if (tile != null) {
            tile.transparent = false;
        }
    }

    public void Init(Actor creator, int lifeSpan, int bonusEvasion, Level level) {
        base.Init(creator, level);
        this.creator = creator;
        this.lifeSpan = lifeSpan;
        this.bonusEvasion = bonusEvasion;
        TileMetaInfo tile = level.mapLayer[(int) transform.position.y, (int) transform.position.x];
        if (tile != null) {
            tile.transparent = false;
        }
    }

    protected override void EffectSomething() {
        if (bonusEvasion == 0) {
            return;
        }
        // When only the creator's index is known, the actor is looked up from the level before the
        // comparison below.
        if (creator == null && creatorActorIndex >= 0) {
            creator = level.GetActorByIndex(creatorActorIndex);
        }
        Actor actor = level.ActorAt(transform.position);
        // Only the creator benefits, and the status is not added again while it is already active.
        if (actor != null && actor == creator &&
            !actor.GetComponent<ActiveEffects>().UnderEffect(StatusEffectIndex.ENVELOPED_IN_SMOKE)) {
            EnvelopedInSmoke effect =
                (EnvelopedInSmoke) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.ENVELOPED_IN_SMOKE);
            effect.Init(bonusEvasion);
            actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);
        }
    }

    public override void ProcessTurn(Level level) {
        if (lifeSpan == -1) {
            return;
        }
        // Example: with lifeSpan 3, the counter reaches 1, 2 and then 3, and the cloud finishes on
        // the third turn. isDead stops OnFinish from running twice.
        if (++counter >= lifeSpan && !isDead) {
            isDead = true;
            OnFinish();
        }
    }

    public override void OnFinishFinish() {
        TileMetaInfo tile = level.mapLayer[(int) transform.position.y, (int) transform.position.x];
        if (tile != null) {
            tile.transparent = true;
        }
        level.DirtyVisibility();
        EventManager.TriggerEventOneArg("smoke cleared", transform.position);
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("life span", lifeSpan);
        dict.Add("counter", counter);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        lifeSpan = (int) dict["life span"];
        counter = (int) dict["counter"];
    }
}
