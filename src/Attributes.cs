/*
 * Holds an actor's base stats and the bonuses layered on them, with getters that add each bonus to
 * its base value and roll damage from a dice plus a flat bonus. Snapshot copies every field out
 * for saving, and Restore writes them back and re-creates the change events that serialization
 * drops. Stat keeps a current and maximum pair, clamps changes, and fires its event after every
 * mutation.
 */
using System;
using System.Runtime.Serialization;

// collection of character stats
// also contains other modifiers which base stats pass along to other components
// and spells that are attached to an attribute component
public class Attributes : UnityEngine.MonoBehaviour
{
    // attack modifiers
    public int bonusArmour;
    public int bonusEvasion;
    public int bonusSpeed;
    public int bonusMovementCost;
    public int bonusDamage;

    // stats bonuses
    public int toHit;
    public int bonusToHit;

    // stats
    public int strength = 5;
    public int agility = 5;
    public int intelligence = 5;
    public int armour = 2;
    public int evasion = 2;
    public int speed = 100;
    public int movementCost = 200;
    public Stat hp = new Stat(5);
    public Stat sp = new Stat(5);

    // special stats
    public Dice damage = new Dice(1, 5);
    public int damageMultiplier = 1;

    /// <summary>
    /// Rolls fresh on each call, so two calls can differ; Actor.AttackAnother multiplies this
    /// result by damageMultiplier.
    /// </summary>
    public int Damage()
    {
        return damage.Roll() + bonusDamage;
    }

    public int Armour()
    {
        return armour + bonusArmour;
    }

    public int Evasion()
    {
        return evasion + bonusEvasion;
    }

    public int ToHit()
    {
        return toHit + bonusToHit;
    }

    public int Speed()
    {
        return speed + bonusSpeed;
    }

    public int MovementConst()
    {
        return movementCost + bonusMovementCost;
    }

    public void Restore(Snapshot snapshot)
    {
        strength = snapshot.strength;
        agility = snapshot.agility;
        intelligence = snapshot.intelligence;
        armour = snapshot.armour;
        bonusArmour = snapshot.bonusArmour;
        evasion = snapshot.evasion;
        bonusEvasion = snapshot.bonusEvasion;
        speed = snapshot.speed;
        bonusSpeed = snapshot.bonusSpeed;
        movementCost = snapshot.movementCost;
        bonusMovementCost = snapshot.bonusMovementCost;
        hp = snapshot.hp;
        // changedEvent is NonSerialized, so a deserialized Stat comes back with a null event and
        // Change would fail on Invoke; a fresh event is made here, and listeners on the previous
        // hp object are not carried over.
        hp.changedEvent = new StatEvent();
        sp = snapshot.mp;
        sp.changedEvent = new StatEvent();
        damage = snapshot.damage;
        bonusDamage = snapshot.bonusDamage;
        damageMultiplier = snapshot.damageMultiplier;
        toHit = snapshot.toHit;
        bonusToHit = snapshot.bonusToHit;
    }

    public Snapshot TakeSnapshot()
    {
        return new Snapshot(this);
    }

    [Serializable]
    public class Snapshot
    {
        public int strength;
        public int agility;
        public int intelligence;
        public int armour;
        
        /// <summary>
        /// OptionalField lets snapshots saved without this field still deserialize, leaving it at
        /// 0.
        /// </summary>
        [OptionalField]
        public int bonusArmour;
        
        public int evasion;
        
        [OptionalField]
        public int bonusEvasion;
        
        public int speed;
        
        [OptionalField]
        public int bonusSpeed;
        
        public int movementCost;
        
        [OptionalField]
        public int bonusMovementCost;
        
        /// <summary>
        /// Stat is a class, so these hold the same objects as the live Attributes, and changes made
        /// after the snapshot is taken show up in it until it is serialized.
        /// </summary>
        public Stat hp;
        public Stat mp;
        public Dice damage;
        
        [OptionalField]
        public int bonusDamage;
        
        public int damageMultiplier;
        public int toHit;
        
        [OptionalField]
        public int bonusToHit;

        public Snapshot(Attributes stats)
        {
            strength = stats.strength;
            agility = stats.agility;
            intelligence = stats.intelligence;
            armour = stats.armour;
            bonusArmour = stats.bonusArmour;
            evasion = stats.evasion;
            bonusEvasion = stats.bonusEvasion;
            speed = stats.speed;
            bonusSpeed = stats.bonusSpeed;
            movementCost = stats.movementCost;
            bonusMovementCost = stats.bonusMovementCost;
            hp = stats.hp;
            mp = stats.sp;
            damage = stats.damage;
            bonusDamage = stats.bonusDamage;
            damageMultiplier = stats.damageMultiplier;
            toHit = stats.toHit;
            bonusToHit = stats.bonusToHit;
        }
    }
}

[Serializable]
public class Stat
{
    public int maximumValue;
    public int currentValue;

    [NonSerialized]
    public StatEvent changedEvent;

    /// <summary>
    /// A new Stat starts full: new Stat(5) gives 5 of 5.
    /// </summary>
    public Stat(int value)
    {
        changedEvent = new StatEvent();
        maximumValue = currentValue = value;
    }

    /// <summary>
    /// Assigns without clamping to 0..maximumValue, unlike Change.
    /// </summary>
    public void Set(int value)
    {
        currentValue = value;
        changedEvent.Invoke(this);
    }

    public void SetMax(int value)
    {
        maximumValue = value;
        changedEvent.Invoke(this);
    }

    /// <summary>
    /// Adds the delta, clamps to 0..maximumValue and returns the clamped value; e.g. 3 of 5 with
    /// Change(-7) gives -4, clamped to 0, which Actor.OnDamaged treats as lethal.
    /// </summary>
    public int Change(int value)
    {
        currentValue += value;
        if (currentValue < 0)
        {
            currentValue = 0;
        }
        else if (currentValue > maximumValue)
        {
            currentValue = maximumValue;
        }

        changedEvent.Invoke(this);
        return currentValue;
    }

    public void ChangeMax(int value)
    {
        ChangeMax(value, true);
    }

    /// <summary>
    /// The condition reads as (restore &amp;&amp; below max) || above max: the maximum never drops
    /// under 1, current is refilled when restore is set, and is always cut down to a lowered
    /// maximum. E.g. 2 of 5 with ChangeMax(-4, false) gives 1 of 1; ChangeMax(3) on 2 of 5 gives 8
    /// of 8.
    /// </summary>
    public void ChangeMax(int value, bool restore)
    {
        maximumValue += value;
        if (maximumValue < 1)
        {
            maximumValue = 1;
        }

        if (restore && currentValue < maximumValue || currentValue > maximumValue)
        {
            currentValue = maximumValue;
        }

        changedEvent.Invoke(this);
    }
}

public class StatEvent : UnityEngine.Events.UnityEvent<Stat>
{
}
