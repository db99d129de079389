/*
 * Self-centred ability component with no targeting step. Init builds a Tatsumaki action from
 * per-level attack and haste arrays plus the shared sword sound.
 */
using UnityEngine;

[System.Serializable]
public class TatsumakiAnimated : AbilityAction
{
    private const string CLIP_NAME = "Whirlwind";

    public int[] attacks;
    public int[] hastedCount;
    public AudioClip sfx;

    public override void Init(params object[] args)
    {
        action = new Tatsumaki(attacks[ability.level],
                                hastedCount[ability.level],
                                sfx,
                                FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // {0} is the number of attacks per enemy and {1} is the haste length.
        return string.Format(description, attacks[index], hastedCount[index]);
    }
}
