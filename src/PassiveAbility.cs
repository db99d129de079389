/*
 * Turns the user into an umbrella by applying the UMBRELLIZED status effect to itself, configured
 * from the HP restore time and calories per turn for its level, with no targeting step.
 */
using UnityEngine;

public class UmbrellaShape : GarravexAction {
    private int hpRestoreTime;
    private int caloriesPerTurn;

    public UmbrellaShape(int hpRestoreTime, int caloriesPerTurn, float duration) {
        this.hpRestoreTime = hpRestoreTime;
        this.caloriesPerTurn = caloriesPerTurn;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Objectified status = (Objectified) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.UMBRELLIZED);
        // The cast requires UMBRELLIZED to produce an Objectified, which receives both values
        // unchanged.
        status.Init(hpRestoreTime, caloriesPerTurn);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(status);
        return Succeed();
    }
}

public class UmbrellaShapeAnimated : AbilityAction {
    private const string CLIP_NAME = "Umbrellize";

    public int[] hpRestoreTime;
    public int[] caloriesPerTurn;

    public override void Init(params object[] args) {
        action = new UmbrellaShape(hpRestoreTime[ability.level], caloriesPerTurn[ability.level], FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index) {
        /* In case only the hunger reduction is present, return the description without change. */
        if (hpRestoreTime[index] > 1) {
            // E.g. an hpRestoreTime[index] of 4 fills {0} with 4; caloriesPerTurn never appears in
            // the text.
            return string.Format(description, hpRestoreTime[index]);
        }
        return description;
    }
}
