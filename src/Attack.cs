/*
 * Resolves one attack between actors. The constructor fixes a to-hit score. Perform lets the
 * attacker's components react, then lets the defender supply the Attack to use through Defend. The
 * private resolution compares to-hit with evasion, subtracts armour, posts a localized log event
 * and passes an Info result to the defender's TakeDamage. Info carries the outcome back to
 * callers, such as actions that pick a hit or miss sound from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Attack
{
    public enum DamageType { Physical, Other }
    public enum DamageSource { EnemyDamage, LevelEffectDamage, HungerDamage }

    public static int MAX_TO_HIT = 100;
    public static int MAX_EVASION = 100;

    public int baseDamage;
    public int toHit;
    public int evasion;
    public int armour;
    public bool ranged;
    public DamageType damageType;

    /// <summary>
    /// Shared random part of every to-hit score; each constructor adds one roll of it to the
    /// caller's bonus.
    /// </summary>
    private static Dice baseToHit = new Dice(1, 30);

    public Attack(int baseDamage, int toHit, bool ranged)
    {
        Init(baseDamage, toHit, ranged, DamageType.Physical);
    }

    public Attack(int baseDamage, int toHit)
    {
        Init(baseDamage, toHit, false, DamageType.Physical);
    }

    public Attack(int baseDamage, int toHit, DamageType damageType)
    {
        Init(baseDamage, toHit, false, damageType);
    }

    private void Init(int baseDamage, int toHit, bool ranged, DamageType damageType)
    {
        this.baseDamage = baseDamage;
        // The roll happens once here, so an Attack's to-hit is fixed for its lifetime, and
        // performing the same object twice uses the same score.
        this.toHit = baseToHit.Roll() + toHit;
        this.ranged = ranged;
        this.damageType = damageType;
    }

    /// <summary>
    /// Returns Miss without resolving anything when the defender is null. The attacker's OnAttack
    /// receivers get this object before Defend runs, and resolution then continues on whatever
    /// Attack Defend returns.
    /// </summary>
    public Attack.Info Perform(IAction action, Actor attacker, Actor defender)
    {
        if (attacker != null)
            attacker.BroadcastMessage("OnAttack", this, SendMessageOptions.DontRequireReceiver);
        if (defender != null)
        {
            Attack a = defender.Defend(this, attacker);
            return a._Perform(action, attacker, defender);
        }
        return Info.Miss;
    }

    private Attack.Info _Perform(IAction action, Actor attacker, Actor defender)
    {
        if (defender == null)
            return Attack.Info.Miss;

        // With no attacker these defaults stay, so attackerSeenByThePlayer is false and the
        // attacker is shown under the invisible-actor name below.
        string attackerName = string.Empty;
        bool attackerSeenByThePlayer = false;
        bool attackerIsThePlayer = false;
        if (attacker != null)
        {
            attackerName = attacker.GetName();
            attackerSeenByThePlayer = attacker.visibility.playerVisible;
            attackerIsThePlayer = attacker.brain.IsPlayer();
        }

        string defenderName = defender.GetName();
        bool defenderSeenByThePlayer = defender.visibility.playerVisible;

        string invisibleActorName = LocalizationManager.instance.GetLocalizedValue("invisible_actor_name");

        if (!attackerSeenByThePlayer) attackerName = invisibleActorName;
        if (!defenderSeenByThePlayer) defenderName = invisibleActorName;

        // Only when the player is the attacker and both displayed names match does the object
        // become the localized reflexive word.
        if (attackerName.Equals(defenderName) && attackerIsThePlayer)
            defenderName = LocalizationManager.instance.GetLocalizedValue("yourself");

        // Equality counts as a miss: toHit 40 against evasion 40 misses, and 41 hits.
        if (toHit <= evasion)
        {
            // Miss
            if (attacker != null)
            {
                // A ranged miss by a seen attacker is logged only if the defender is also seen; a
                // melee miss is logged if either side is seen.
                if ((attackerSeenByThePlayer && !ranged) || defenderSeenByThePlayer)
                    EventManager.TriggerEvent("log", new Dictionary<string, object> {
                            { "message", LocalizationManager.instance.GetLocalizedValue("on_miss_message") },
                            { "_subject", attackerName }, { "_object", defenderName }, { "case_object", 3 },
                            { "isPlayer", attackerIsThePlayer }
                        });
            }
            return Attack.Info.Miss;
        }
        else
        {
            // Hit
            int damage = baseDamage - armour;
            if (damage < 0)
                damage = 0;
            string message;
            if (damage == 0)
                message = LocalizationManager.instance.GetLocalizedValue("on_zero_damage_message");
            else
                message = LocalizationManager.instance.GetLocalizedValue("on_hit_message");
            Dictionary<string, object> dict = new Dictionary<string, object> { 
                { "message", message }, 
                { "_subject", attackerName }, { "_object", defenderName }, { "_damage", damage.ToString() },
                { "isPlayer", attackerIsThePlayer }
            };
            // Russian messages need an explicit grammatical case and a plural form of the damage
            // unit chosen from the number.
            if (Persistence.language == LocalizationManager.RUSSIAN)
            {
                dict.Add("case_object", 4);
                dict.Add("_unitOfDamage", RussianHorror.GetPlural(damage, LocalizationManager.instance.GetLocalizedValue("points_label")));
            }
            // Hits without an attacker still apply damage but are never logged here.
            if (attacker != null)
            {
                if (attackerSeenByThePlayer || defenderSeenByThePlayer)
                    EventManager.TriggerEvent("log", dict);
            }

            // The result is always tagged as enemy damage, whatever its damage type.
            Attack.Info info = Attack.Info.Hit(damage, damageType, DamageSource.EnemyDamage);
            defender.TakeDamage(action, attacker, info);
            return info;
        }
    }

    public class Info
    {
        /// <summary>
        /// One shared instance is returned for every miss.
        /// </summary>
        public static Info Miss = new Info(false, 0);

        public bool hit;
        public int damage;
        public DamageType damageType;
        public DamageSource damageSource;

        /// <summary>
        /// Defaults to physical enemy damage; Hit overrides both tags.
        /// </summary>
        public Info(bool hit, int damage)
        {
            this.hit = hit;
            this.damage = damage;
            this.damageType = DamageType.Physical;
            this.damageSource = DamageSource.EnemyDamage;
        }

        public static Info Hit(int damage, DamageType damageType, DamageSource damageSource)
        {
            return new Info(true, damage) { damageType = damageType, damageSource = damageSource };
        }
    }
}
