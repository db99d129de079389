using UnityEngine;

public class ToggleTrap : GarravexAction {
    private Beartrap beartrap;

    public ToggleTrap(Beartrap beartrap) {
        this.beartrap = beartrap;
    }

    public override ActionResult OnPerform() {
        if (beartrap == null) {
            return Fail();
        }

        Vector3 pos = beartrap.transform.position;
        Vec2d trapPos = new Vec2d(pos);

        Level level = game.level;

        // We can't arm two bear traps, so we examine that we are at most 1st in the list of effects.
        EffectPile effectsPile = level.EffectsAt(trapPos);
        if (effectsPile == null) {
            return Fail();
        }
        // Counts bear trap effects on the tile, including this one; a count above 1 means another
        // trap is present.
        int activeBearTraps = 0;
        foreach (Effect effect in effectsPile.GetEffects()) {
            if (effect.index == EffectIndex.BEARTRAP) {
                activeBearTraps++;
            }
        } 

        if (beartrap.isDisarmed) {
            // We can't allow to arm a trap that is under characters legs, as this would cause a weird situation.
            if (level.ActorAt(pos) != null || activeBearTraps > 1) {
                EventManager.TriggerEvent("log", new System.Collections.Generic.Dictionary<string, object> { 
                        { "message", LocalizationManager.instance.GetLocalizedValue("cannot_arm_trap") }});
                return Fail();   
            }

            beartrap.isDisarmed = false;
            beartrap.spriteRenderer.sprite = beartrap.armedSprite;

            // If the trap is dropped, we find it and imediatly get an item out of it
            Pile pile = level.ItemsAt(trapPos);
            if (pile != null) {
                Item beartrapItem = null;
                foreach (Item item in pile.GetItems()) {
                    if (item.itemIndex == ItemIndex.BEARTRAP) {
                        beartrapItem = item;
                        break;
                    }
                }
                if (beartrapItem != null) {
                    beartrap.spriteRenderer.color = beartrapItem.spriteRenderer.color;

                    // The item behaviour is disabled before removal so removing it does not
                    // trigger its own logic.
                    beartrapItem.GetComponent<BeartrapItem>().enabled = false;
                    level.RemoveItem(beartrapItem);
                    GameObject.Destroy(beartrapItem.gameObject);
                }
            }
        } 
        else {
            Pile itemsPile = level.ItemsAt(trapPos);
            if (itemsPile != null) {
                // We can't allow to disable a trap if the pile on it is full, because the trap item would need a free slot.
                if (itemsPile.ItemCount() == Pile.SIZE) {
                    EventManager.TriggerEvent("log", new System.Collections.Generic.Dictionary<string, object> { 
                            { "message", LocalizationManager.instance.GetLocalizedValue("cannot_disarm_trap") }});
                    return Fail();   
                }
            }

            beartrap.isDisarmed = true;
            beartrap.spriteRenderer.sprite = beartrap.disarmedSprite;
            // Spawn an item and put it there
            Item beartrapItem = ItemIndex.MakeItem(ItemIndex.BEARTRAP, pos);
            // The item behaviour stays disabled while it is added, then is enabled again.
            beartrapItem.GetComponent<BeartrapItem>().enabled = false;
            level.AddItem(beartrapItem);
            beartrapItem.GetComponent<BeartrapItem>().enabled = true;
            beartrapItem.spriteRenderer.color = beartrap.spriteRenderer.color;
        }

        // If the trap is visible, perform logs and do FX stuff
        if (actor.game.playerMonster.fov.InFov(beartrap.transform.position)) {
            string subject = actor.GetName();
            if (!actor.visibility.playerVisible && !actor.brain.IsPlayer()) {
                subject = LocalizationManager.instance.GetLocalizedValue("invisible_actor_name");
            }
            string messageKey = "arm_trap";
            if (beartrap.isDisarmed) {
                messageKey = "disarm_trap";
            }
            EventManager.TriggerEvent("log", new System.Collections.Generic.Dictionary<string, object> { 
                    { "message", LocalizationManager.instance.GetLocalizedValue(messageKey) },
                    { "_subject", subject },
                    { "isPlayer", actor.brain.IsPlayer() }
                });
            EventManager.TriggerEventOneArg("play sfx", beartrap.isDisarmed ? (System.Object)beartrap.disarmSound : beartrap.armSound);
        }

        EventManager.TriggerEventNoArgs("interactions update");
        EventManager.TriggerEventNoArgs("reset focus");
        return Succeed();
    }
}
