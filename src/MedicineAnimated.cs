/*
 * Self-targeted ability component with no targeting step. Init builds a Medicine action from
 * per-level heal and cleanse arrays, enabling scaling only at the top level.
 */
using UnityEngine;

[System.Serializable]
public class MedicineAnimated : AbilityAction
{
    private const string CLIP_NAME = "MagicalSalve";

    public int[] hp;
    public bool[] removeNegativeEffects;

    public override void Init(params object[] args)
    {
        action = new Medicine(hp[ability.level],
                            removeNegativeEffects[ability.level],
                            ability.level == Ability.MAX_LEVEL,
                            FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Only the heal amount fills the description; whether it cleanses is not shown in the
        // text.
        return string.Format(description, hp[index]);
    }
}
