/*
 * Hides the actor and gives it an evasion bonus, a damage multiplier and extra hunger. The player
 * still sees its own sprite at reduced alpha, while other actors are hidden completely. Attacking,
 * being hit or being about to take damage ends the effect, and UnApply restores visibility and
 * colours and reverses each stat change.
 */
using System.Collections.Generic;
using UnityEngine;


public class Invisible : StatusEffect
{
    /// <summary>
    /// Same white tint with alpha 0.3, so the player's own sprite stays visible but faint.
    /// </summary>
    public static Color INVISIBLE_COLOR = new Color(1f, 1f, 1f, 0.3f);
    public static Color VISIBLE_COLOR = new Color(1f, 1f, 1f, 1f);

    public int caloriesPerTurn;
    int damageMultiplier;
    int evasionBonus;
    
    
    /// <summary>
    /// Defaults: a multiplier of 1, which leaves damage unchanged, and +7 evasion.
    /// </summary>
    public override void Init(Actor creator, int duration)
    {
        base.Init(creator, duration);
        damageMultiplier = 1;
        evasionBonus = 7;
    }

    public virtual void Init(int damageMultiplier, int evasionBonus, int duration)
    {
        base.Init(null, duration);
        this.damageMultiplier = damageMultiplier;
        this.evasionBonus = evasionBonus;
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);
        actor.status.isInvisible = true;
        
        if (actor.brain.IsPlayer())
        {
            actor.puppet.spriteRenderer.color = INVISIBLE_COLOR;
            actor.visibility.SetVisibility(false, true, true);
        }
        else
        {
            actor.visibility.SetVisibility(false, false, false);
        }

        if (!restored)
        {
            actor.GetComponent<Hunger>().baseHungerRate += caloriesPerTurn;
            // Multiplies rather than adds, and UnApply divides by the same value: with a
            // multiplier of 2, a stats.damageMultiplier of 1 becomes 2 and then 1 again.
            actor.stats.damageMultiplier *= damageMultiplier;
            actor.stats.bonusEvasion += evasionBonus;
        }
    }

    /// <summary>
    /// Any attack by the invisible actor ends the effect.
    /// </summary>
    public void OnAttack(Attack attack)
    {
        CancelledListener();
    }

    public void OnDefend(Attack attack)
    {
        if (attack.toHit > attack.evasion)
        {
            CancelledListener();
        }
    }

    public void OnBeforeTakeDamage()
    {
        CancelledListener();
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);
        actor.status.isInvisible = false;
        // Unit graphics come back only when no decor stands in for the actor.
        actor.visibility.SetVisibility(true, actor.decor == null, true);

        if (actor.brain.IsPlayer())
        {
            actor.puppet.spriteRenderer.color = VISIBLE_COLOR;

            if (actor.decor != null)
            {
                actor.decor.spriteRenderer.color = VISIBLE_COLOR;
            }
            
            // The player's sprite, any decor and the ActiveEffects puppet colour are all reset to
            // opaque.
            actor.GetComponent<ActiveEffects>().SetPuppetColor(VISIBLE_COLOR);
        }
        
        if (!restored)
        {
            actor.GetComponent<Hunger>().baseHungerRate -= caloriesPerTurn;
            actor.stats.damageMultiplier /= damageMultiplier;
            actor.stats.bonusEvasion -= evasionBonus;
        }
    }
    
    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("caloriesPerTurn", caloriesPerTurn);
        dictionary.Add("damageMultiplier", damageMultiplier);
        dictionary.Add("evasionBonus", evasionBonus);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        caloriesPerTurn = (int) dictionary["caloriesPerTurn"];
        damageMultiplier = (int) dictionary["damageMultiplier"];
        evasionBonus = (int) dictionary["evasionBonus"];
    }
}
