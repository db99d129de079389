using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An armed trap bites the first actor that ends its turn on it, holds it in place and is then
/// left disarmed. A disarmed trap does nothing until it is armed again.
/// </summary>
public class Beartrap : Effect {
    public bool isDisarmed;
    public Sprite armedSprite;
    public Sprite disarmedSprite;
    public AudioClip armSound;
    public AudioClip disarmSound;
    public Dice damage = new Dice(1, 3);
    public int stuckFor = 2;

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        if (occupant == null || isDisarmed) {
            return;
        }
        isDisarmed = true;
        spriteRenderer.sprite = disarmedSprite;
        int inflictedDamage = damage.Roll();
        occupant.TakeDamage(null, creator, inflictedDamage, Attack.DamageType.Physical, Attack.DamageSource.LevelEffectDamage);
        if (occupant.status.canMove) {
            Immobilized immobilized = (Immobilized) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.IMMOBILIZED);
            immobilized.Init(stuckFor);
            occupant.GetComponent<ActiveEffects>().AddStatusEffect(immobilized);
        }
        if (occupant.visibility.playerVisible) {
            EventManager.TriggerEventOneArg("play sfx", armSound);
            EventManager.TriggerEvent("log", new Dictionary<string, object>() {
                { "message", LocalizationManager.instance.GetLocalizedValue("beartrap_effect") },
                { "_subject", occupant.GetName() },
                { "case_subject", 4 },
                { "_damage", inflictedDamage.ToString() },
                { "_unitOfDamage", RussianHorror.GetPlural(
                    inflictedDamage, LocalizationManager.instance.GetLocalizedValue("points_label")) },
                { "isPlayer", occupant.brain.IsPlayer() }
            });
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("isDisarmed", isDisarmed);
    }

    /// <summary>
    /// Restored traps show the sprite of their saved state.
    /// </summary>
    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        isDisarmed = (bool) dict["isDisarmed"];
        spriteRenderer.sprite = isDisarmed ? disarmedSprite : armedSprite;
    }
}
