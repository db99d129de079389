/*
 * Builds a DreamFuel from per-level calorie, base taste and sleep extension arrays, plus a taste
 * picked at random from any element of tastes, timed to the DevourNightmares clip. Descriptions
 * show only the sleep extension.
 */
using UnityEngine;

public class DreamFuelAnimated : AbilityAction
{
    private const string CLIP_NAME = "DevourNightmares";

    public int[] calories;
    public string[] tastes;
    public string[] baseTastes;
    public int[] sleepExtension;

    public override void Init(params object[] args)
    {
        action = new DreamFuel(calories[ability.level], tastes[UnityEngine.Random.Range(0, tastes.Length)], baseTastes[ability.level],
            sleepExtension[ability.level], FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, sleepExtension[index]);
    }
}
