using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a body taken by shapeshifting. When it ends, by running out or by being removed, the actor
/// turns back into the yokai it was, keeping level, items, facing and turn order. whatWereYou and
/// whatAreYou are the yokai name keys of the old and the new body.
/// </summary>
public class Shapeshifted : StatusEffect {
    public string whatWereYou;
    public string whatAreYou;
    // Set when a hitodama possesses the shapeshifted body, so the body it turns back into keeps
    // the possession.
    public int hitodamaIndex = -1;

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        // A dying body does not turn back; a death handler may carry the effect to a new body.
        if (!restored && !actor.status.isDead) {
            TurnBack();
        }
    }

    /// <summary>
    /// The same body swap as the shapeshift itself, the other way round.
    /// </summary>
    void TurnBack() {
        Actor body = actor;
        Game game = body.game;
        Level level = game.level;
        bool isPlayer = body.brain.IsPlayer();

        body.status.isDead = true;
        List<Item> items = body.GetComponent<Inventory>().RemoveAllItems();
        body.status.isDead = false;
        int index = level.RemoveActor(body);
        Actor original = YokaiIndex.MakeYokai(OriginalYokaiIndex(), body.transform.position);
        original.characterProgression.SetLevel(body.characterProgression.level);
        if (!body.facingRight) {
            original.OnFacingDirectionChanged(-1f);
        }
        original.status.isDead = true;
        original.GetComponent<Inventory>().AddBunchOfItems(items);
        original.status.isDead = false;
        if (isPlayer) {
            game.MakeMonsterIntoPlayer(original);
        }
        original.InitOnLevel(game, level, body.transform.position);
        if (isPlayer) {
            PlayerBrain newBrain = (PlayerBrain) original.brain;
            newBrain.Sync((PlayerBrain) body.brain);
            newBrain.OnPositionChanged(Vector3.zero);
        } else {
            original.GetComponent<Death>().dropExp = body.GetComponent<Death>().dropExp;
        }
        level.ChangeActorIndex(original, index);
        if (hitodamaIndex >= 0) {
            original.gameObject.AddComponent<HitodamaDeath>().hitodamaIndex = hitodamaIndex;
        }
        level.RegeneratePathsAroundPoint(body.transform.position);
        // Marked dead so the rest of its turn stops, then removed like the body it replaced.
        body.status.isDead = true;
        level.DirtyVisibility();
        level.RefreshVisibility(game.playerMonster.fov);
        Destroy(body.gameObject);
    }

    int OriginalYokaiIndex() {
        foreach (YokaiEntry entry in YokaiIndex.yokai) {
            if (entry.yokaiNameKey == whatWereYou) {
                return entry.yokaiIndex;
            }
        }
        return 0;
    }

    public override Dictionary<string, object> GetLog() {
        Dictionary<string, object> log = base.GetLog();
        log.Add("_whatWereYou", LocalizationManager.instance.GetLocalizedValue(whatWereYou));
        log.Add("_whatAreYou", LocalizationManager.instance.GetLocalizedValue(whatAreYou));
        return log;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("whatWereYou", whatWereYou);
        dictionary.Add("whatAreYou", whatAreYou);
        dictionary.Add("hitodamaIndex", hitodamaIndex);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        whatWereYou = (string) dictionary["whatWereYou"];
        whatAreYou = (string) dictionary["whatAreYou"];
        hitodamaIndex = (int) dictionary["hitodamaIndex"];
    }
}
