/*
 * Damages its bearer in its creator's name while it lasts: ActiveEffects calls ProcessTurn at the
 * end of each of the bearer's turns and PositionChanged on each move. The two amounts and the turn
 * count come from Init. Saving writes both amounts after the base data, and loading reads them
 * back under the same keys.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loses hpLossOnTurn HP at the end of each turn and hpLossOnMovement HP on each move.
/// </summary>
public class Bleeding : StatusEffect {
    int hpLossOnTurn;
    int hpLossOnMovement;

    public void Init(Actor creator, int hpLossOnTurn, int hpLossOnMovement, int turns) {
        base.Init(creator, turns);
        this.hpLossOnTurn = hpLossOnTurn;
        this.hpLossOnMovement = hpLossOnMovement;
    }

    public override void ProcessTurn() {
        base.ProcessTurn();
        // An amount of 0 skips the call, so a bleed can hurt only per turn or only per move.
        if (hpLossOnTurn > 0) {
            actor.TakeDamage(null, creator, hpLossOnTurn);
        }
    }

    public override void PositionChanged(Vector3 previousPosition) {
        if (hpLossOnMovement > 0) {
            actor.TakeDamage(null, creator, hpLossOnMovement);
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("hpLossOnTurn", hpLossOnTurn);
        dictionary.Add("hpLossOnMovement", hpLossOnMovement);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        hpLossOnTurn = (int) dictionary["hpLossOnTurn"];
        hpLossOnMovement = (int) dictionary["hpLossOnMovement"];
    }
}
