/*
 * A grave that a living grave digger can bury a corpse in. When an item reaches it through
 * HandleItem and the item's code matches one of the corpse prefabs, the corpse is consumed and the
 * digger pays energy, heals and may get a buff. The hole then gives way to a filled-hole effect
 * and removes itself. The corpse codes are built in Start, so HandleItem relies on Start having
 * run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hole : Effect {
    /// <summary>
    /// This is the number of turns shown in the log message. TURNS - 1 of them are charged as extra
    /// energy.
    /// </summary>
    private static int TURNS = 3;

    public GameObject[] corpses;
    public GameObject filledHole;
    public GameObject graveDiggerEffect;

    Dice hp;
    int buff;
    int buffDuration;
    int[] corpseIndices;

    public Hole() {
    }

    void Start() {
        int len = corpses.Length;
        corpseIndices = new int[len];
        for (int i = 0; i < len; ++i) {
            // The corpse prefabs are turned into item codes once, so each dropped item is matched
            // by a plain integer comparison.
            corpseIndices[i] = ItemIndex.GetItemCode(corpses[i]);
        }
    }

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        hp = new Dice(1, 3);
        buff = 1;
        buffDuration = 10;
    }

    public void Init(Actor creator, Dice hp, int buff, int buffDuration, Level level) {
        base.Init(creator, level);
        this.hp = hp;
        this.buff = buff;
        this.buffDuration = buffDuration;
    }

    public override bool HandleItem(Item item) {
        Actor occupant = level.ActorAt(transform.position);
        // Dead actors and actors that are not grave diggers are refused, and the item is left
        // alone.
        if (!occupant.status.isGraveDigger || occupant.status.isDead) {
            return false;
        }

        foreach (int corpseIndex in corpseIndices) {
            if (item.itemIndex != corpseIndex) {
                continue;
            }

            Destroy(item.gameObject);
            // Example: at Speed 10 the digger loses (3 - 1) * 10 = 20 energy.
            occupant.energy.energy -= (TURNS - 1) * occupant.stats.Speed();
            occupant.stats.hp.Change(hp.Roll());

            // Благословение гробовщика
            if (buff > 0) {
                Buffed graveDigger = (Buffed) StatusEffectIndex.MakeStatusEffect(graveDiggerEffect);
                // The same buff value is passed as both of the first two Init arguments.
                graveDigger.Init(buff, buff, buffDuration);
                occupant.GetComponent<ActiveEffects>().AddStatusEffect(graveDigger);
            }

            string channel = "log";
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("message", LocalizationManager.instance.GetLocalizedValue("hole_effect"));
            dict.Add("_subject", occupant.GetName());
            dict.Add("_turns", TURNS.ToString());
            dict.Add("isPlayer", occupant.brain.IsPlayer());
            EventManager.TriggerEvent(channel, dict);

            EventManager.TriggerEventNoArgs("item consumed by level");
            // The filled hole appears at the digger's position, with the digger as its creator.
            Effect filled = EffectIndex.MakeEffect(filledHole, occupant.transform.position);
            filled.Init(occupant, level);
            level.AddEffect(filled);

            occupant.game.stats.corpsesBuried += 1;

            // The hole unregisters itself from the level before the object is destroyed, and
            // returns true to report that the item was taken.
            level.RemoveEffect(this);
            Destroy(gameObject);
            return true;
        }
        return false;
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("hp", hp);
        dict.Add("buff", buff);
        dict.Add("buffDuration", buffDuration);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        hp = (Dice) dict["hp"];
        // Older saves may lack these keys, so they fall back to 1 and 10, the same values the
        // parameterless Init uses.
        if (dict.ContainsKey("buff")) {
            buff = (int) dict["buff"];
        } else {
            buff = 1;
        }
        if (dict.ContainsKey("buffDuration")) {
            buffDuration = (int) dict["buffDuration"];
        } else {
            buffDuration = 10;
        }
    }
}
