using System;
using System.Collections.Generic;
using UnityEngine;

// this class should be applied to monsters, Keeper, and any event monster that can advance levels
public class CharacterProgression : MonoBehaviour, IPersistent
{
    public static int MAX_LEVEL = 11;
    public static string KEY = "character progression";

    public int level;
    protected Attributes stats;
    /// <summary>
    /// Damage gain indexed by level; past the table, every level divisible by 3 adds 1.
    /// </summary>
    public int[] damage = new int[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
    public string[] ranks = new string[] { "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY", 
        "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY", "MIGHTY ENTITY" };

    void Awake()
    {
        stats = GetComponent<Attributes>();
    }

    // invoked by ExpDropper
    public virtual void LevelUp()
    {
        // HP and SP maximums grow by 1 each level, and ChangeMax refills current HP and SP to the
        // new maximum.
        level++;

        stats.hp.ChangeMax(1);
        stats.sp.ChangeMax(1);
        
        if (level < damage.Length)
        {
            stats.damage.shift += damage[level];
        }
        else if (level % 3 == 0)
        {
            stats.damage.shift += 1;
        }

        // rename actor using rank values from the array
        SendMessage("OnNextRank", level < ranks.Length ? ranks[level] : string.Empty);
    }

    public void SetLevel(int level)
    {
        SetLevel(level, true);
    }

    /// <summary>
    /// Adds level to the max HP and SP on top of the current values, so calling it twice stacks the
    /// gains.
    /// </summary>
    public void SetLevel(int level, bool assignAbilities)
    {
        this.level = level;

        // calculate stat gains based on level, IMPORTANT this only works if a character does not give enemies exp and does NOT level up
        // i.e. it can only be used with event monsters, or the player
        // using this scheme with regular monsters will cause their stats to increase
        stats.hp.ChangeMax(level);
        stats.sp.ChangeMax(level);

        int bonus = 0;
        // The sum counts entries 0 through level, capped at the table end; for example, level 5
        // gives 0+0+1+0+0+1 = 2.
        for (int i = 0; i <= Mathf.Min(level, damage.Length - 1); i++)
        {
            bonus += damage[i];
        }

        stats.damage.shift += bonus;

        if (assignAbilities)
        {
            SelectAbilities(false);
        }
    }

    // a player may level up again (they keep a level that is higher than a deserialized monster)
    // difference the actual level from the new level and increament stats
    // we use stats.XXXX.maximumValue bacause keeping a level already assumes that a player had those stats increased
    //  stats.XXXX.currentValue just modifies the HUD
    public int KeepLevel(int newLevel)
    {
        if (newLevel == level)
        {
            return 0;
        }

        int delta = newLevel - level;
        stats.hp.ChangeMax(delta);
        stats.sp.ChangeMax(delta);

        int bonus = 0;
        for (int i = level + 1; i <= newLevel; i++)
        {
            if (i < damage.Length)
            {
                bonus += damage[i];
            }
            else if (i % 3 == 0)
            {
                bonus += 1;
            }
        }

        stats.damage.shift += bonus;

        level = newLevel;
        
        return delta;
    }

    public void SelectAbilities(bool incremental)
    {
        Ability[] abilities = GetComponent<ActionPool>().GetAbilities();

        // count number of abilities to level up
        int maximum = 0;
        for (int i = 0; i < abilities.Length; i++)
        {
            Ability ability = abilities[i];
            if (!ability.upgradable || ability.level == Ability.MAX_LEVEL)
            {
                continue;
            }

            // look for level thresholds
            for (int j = 0; j < ability.actorMinLevel.Length; j++)
            {
                if (level >= ability.actorMinLevel[j])
                {
                    maximum++;
                    continue;
                }

                // to assume all keys are present in an array, so no need for try (KeyNotFoundException) here
                break;
            }
        }

        // generate as many ability level ups as a monster has levels up to a maximum count from previous line, or 1, if true
        // if incremental then exactly one point is added
        int pointsToAssign = Mathf.Min(incremental ? 1 : level, maximum);
        int tryCounter = 0;
        while (pointsToAssign > 0)
        {
            if (++tryCounter > 100) // safeguard against infinite loop if by some error maximum value is greater than number of possible ability extensions
            {
                Debug.LogWarning("could not allocate ability points");
                break;
            }

            int abilityIdx = UnityEngine.Random.Range(0, abilities.Length);
            if (abilities[abilityIdx].upgradable && abilities[abilityIdx].level < Ability.MAX_LEVEL && 
                level >= abilities[abilityIdx].actorMinLevel[abilities[abilityIdx].level + 1])
            {
                abilities[abilityIdx].level += 1;
                pointsToAssign--;
            }
        }
    }

    public int AbilityScalingNumber()
    {
        // Stays 0 up to level 10, then rises; for example, level 11 gives (11-8)/3 = 1.
        return Mathf.Max(0, (level - 8) / 3);
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        // Uses Add, so the dictionary must not already contain this key.
        dictionary.Add(KEY, level);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        level = (int)dictionary[KEY];
    }
}
