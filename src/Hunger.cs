/*
 * Tracks calories and maps them to five satiation levels by threshold; a lower index means fuller.
 * Each turn, baseHungerRate scaled by hungerFactor is subtracted and the level is recomputed. On a
 * change, the code toggles the regen blocks and the stuffed bonus on HpRegen and MpRegen, then
 * logs and broadcasts the level. Starving costs 1 HP per turn. ModifyCalories does nothing for
 * non-player actors, so their calories stay at the starting value. Sync, Save and Load copy the
 * calorie and level state.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class Hunger : MonoBehaviour, IPersistent, TurnExecutor.ITurnListener
{

    private static string BASE_KEY;
    private static string CURRENT_CALORIES;
    private static string SATIATION;
    private static string RATE;
    private static string FACTOR;

    private const int STUFFED = 0;
    private const int SATIATED = 1;
    private const int PECKISH = 2;
    private const int FAMISHED = 3;
    private const int STARVING = 4;

    private static int[] CALORIES;
    private static string[] LEVEL_UI_CODES;
    private static string[] LEVEL_LOG_CODES;
    private static string[] LEVEL_LOG_COLOR_CODES;

    /// <summary>
    /// Field initializers read CALORIES, which the static constructor fills before the first
    /// instance exists.
    /// </summary>
    public int startingCalories = CALORIES[SATIATED];
    public int maxCalories = CALORIES[STUFFED];
    public int baseHungerRate = 3;
    public float hungerFactor;
    public float stuffedModifier = 0.025f;
    public int calories;

    private int satiationLevel = SATIATED;
    private int previousSatiationLevel;

    private HpRegen hpRegen;
    private MpRegen mpRegen;

    private Actor actor;

    static Hunger()
    {
        Hunger.BASE_KEY = "hunger";
        Hunger.CURRENT_CALORIES = "calories";
        Hunger.SATIATION = "satiationLevel";
        Hunger.RATE = "baseHungerRate";
        Hunger.FACTOR = "hungerFactor";

        Hunger.CALORIES = new int[5];
        Hunger.CALORIES[Hunger.STUFFED] = 5000;
        Hunger.CALORIES[Hunger.SATIATED] = 4500;
        Hunger.CALORIES[Hunger.PECKISH] = 3000;
        Hunger.CALORIES[Hunger.FAMISHED] = 1500;
        Hunger.CALORIES[Hunger.STARVING] = 500;

        Hunger.LEVEL_UI_CODES = new string[5];
        Hunger.LEVEL_UI_CODES[Hunger.STUFFED] = "hunger_level_stuffed_ui";
        Hunger.LEVEL_UI_CODES[Hunger.SATIATED] = "hunger_level_satiated_ui";
        Hunger.LEVEL_UI_CODES[Hunger.PECKISH] = "hunger_level_peckish_ui";
        Hunger.LEVEL_UI_CODES[Hunger.FAMISHED] = "hunger_level_famished_ui";
        Hunger.LEVEL_UI_CODES[Hunger.STARVING] = "hunger_level_starving_ui";

        Hunger.LEVEL_LOG_CODES = new string[5];
        Hunger.LEVEL_LOG_CODES[Hunger.STUFFED] = "hunger_level_stuffed_log";
        Hunger.LEVEL_LOG_CODES[Hunger.SATIATED] = "hunger_level_satiated_log";
        Hunger.LEVEL_LOG_CODES[Hunger.PECKISH] = "hunger_level_peckish_log";
        Hunger.LEVEL_LOG_CODES[Hunger.FAMISHED] = "hunger_level_famished_log";
        Hunger.LEVEL_LOG_CODES[Hunger.STARVING] = "hunger_level_starving_log";

        Hunger.LEVEL_LOG_COLOR_CODES = new string[5];
        Hunger.LEVEL_LOG_COLOR_CODES[Hunger.STUFFED] = "_stuffed";
        Hunger.LEVEL_LOG_COLOR_CODES[Hunger.SATIATED] = String.Empty;
        Hunger.LEVEL_LOG_COLOR_CODES[Hunger.PECKISH] = "_peckish";
        Hunger.LEVEL_LOG_COLOR_CODES[Hunger.FAMISHED] = "_famished";
        Hunger.LEVEL_LOG_COLOR_CODES[Hunger.STARVING] = "_starving";
    }

    void Awake()
    {
        this.calories = this.startingCalories;
        this.satiationLevel = this.GetSatiationLevel();
        this.previousSatiationLevel = -1; // Ensures level change on first turn

        this.hpRegen = this.GetComponent<HpRegen>();
        this.mpRegen = this.GetComponent<MpRegen>();

        this.actor = this.GetComponent<Actor>();
    }

    /// <summary>
    /// Returns one below the index of the first threshold strictly exceeded. 4600 exceeds 4500 at
    /// index 1, giving STUFFED. 4500 first exceeds 3000 at index 2, giving SATIATED. 1000 exceeds
    /// 500 at index 4, giving FAMISHED. 500 or less exceeds none, giving STARVING. A value above
    /// 5000 would give -1, which the default maxCalories of 5000 prevents through the clamp.
    /// </summary>
    private int GetSatiationLevel()
    {
        for (int i = 0; i < Hunger.CALORIES.Length; i ++)
        {
            if (this.calories > Hunger.CALORIES[i])
            {
                return i - 1;
            }
        }
        return Hunger.STARVING;
    }

    public void ModifyCalories(int amount)
    {
        if (!this.actor.brain.IsPlayer())
        {
            return;
        }
        // Only losses are scaled, and CeilToInt rounds them toward zero: -3 with factor 0.5 gives
        // -1.5, which becomes -1.
        if (amount < 0)
        {
            amount = Mathf.CeilToInt(amount * this.hungerFactor);
        }
        // A factor of 0 cancels every change, gains included.
        if (this.hungerFactor == 0)
        {
            amount = 0;
        }
        // Calories stay between 0 and maxCalories.
        this.calories = Mathf.Max(0, Mathf.Min(this.maxCalories, this.calories + amount));
    }

    public void ShowHungerLevel()
    {
        // The log message is skipped at SATIATED and for a level already announced. The UI event
        // below fires on every call.
        if (!Hunger.LEVEL_LOG_CODES[this.satiationLevel].Equals(Hunger.LEVEL_LOG_CODES[Hunger.SATIATED])
            && this.satiationLevel != this.previousSatiationLevel)
        {
            this.previousSatiationLevel = this.satiationLevel;

            string messageCode = "hunger_message";
            if (this.satiationLevel == Hunger.STARVING)
            {
                messageCode = "hunger_message_starving";
            }
            string message = LocalizationManager.instance.GetLocalizedValue(messageCode);
            // The "_status" placeholder in the localized text is replaced by the level's colour
            // code.
            message = Regex.Replace(message, String.Format("{0}", "_status"), Hunger.LEVEL_LOG_COLOR_CODES[this.satiationLevel]);

            EventManager.TriggerEvent("log",
                new Dictionary<string, object> { 
                    { "message", message },
                    { Hunger.LEVEL_LOG_COLOR_CODES[this.satiationLevel], LocalizationManager.instance.GetLocalizedValue(Hunger.LEVEL_LOG_CODES[this.satiationLevel]) } });

            EventManager.TriggerEventNoArgs("continuous action interrupt");
        }

        EventManager.TriggerEvent("new satiation level", 
            new Dictionary<string, object> { 
                    { "level",  this.satiationLevel },
                    { "level code",  Hunger.LEVEL_UI_CODES[this.satiationLevel] } });
    }

    public bool CanEat()
    {
        // Eating is refused only at STUFFED.
        return this.satiationLevel > Hunger.STUFFED; // Not too stuffed
    }

    public void TurnAction()
    {
        this.ModifyCalories(-this.baseHungerRate);

        int newSatiationLevel = this.GetSatiationLevel();
        if (this.satiationLevel != newSatiationLevel)
        {
            // The block flags and the stuffed rate are adjusted separately. A jump that crosses both
            // the FAMISHED and STUFFED boundaries in one turn applies both changes.
            if (this.satiationLevel < Hunger.FAMISHED && newSatiationLevel >= Hunger.FAMISHED) // Worse
            {
                this.hpRegen.hungerBlocked = true;
                this.mpRegen.blocked = true;
            }
            else if (this.satiationLevel >= Hunger.FAMISHED && newSatiationLevel < Hunger.FAMISHED) // Better
            {
                this.hpRegen.hungerBlocked = false;
                this.mpRegen.blocked = false;
            }

            // While STUFFED, both regen base rates carry the stuffedModifier bonus, for example
            // 0.01 becoming 0.035. Leaving STUFFED subtracts exactly that amount.
            if (this.satiationLevel <= Hunger.STUFFED && newSatiationLevel > Hunger.STUFFED) // Less stuffed
            {
                this.hpRegen.basicRate -= this.stuffedModifier;
                this.mpRegen.basicRate -= this.stuffedModifier;
            }
            else if (this.satiationLevel > Hunger.STUFFED && newSatiationLevel <= Hunger.STUFFED) // More stuffed
            {
                this.hpRegen.basicRate += this.stuffedModifier;
                this.mpRegen.basicRate += this.stuffedModifier;
            }

            this.satiationLevel = newSatiationLevel;
            this.ShowHungerLevel();
        }

        // This applies every turn spent starving, not only on the turn the level changes.
        if (this.satiationLevel == Hunger.STARVING)
        {
            this.actor.TakeDamage(null, null, 1, Attack.DamageType.Other, Attack.DamageSource.HungerDamage);
        }
    }

    public void Sync(Hunger other)
    {
        this.calories = other.calories;
        this.satiationLevel = other.satiationLevel;
        // Copying the last announced level keeps the new owner from repeating a message for the
        // same level.
        this.previousSatiationLevel = other.previousSatiationLevel;
    }

    public int Priority
    {
        get
        {
            return 300;
        }
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        dictionary.Add(Hunger.BASE_KEY + Hunger.CURRENT_CALORIES, this.calories);
        dictionary.Add(Hunger.BASE_KEY + Hunger.SATIATION, this.satiationLevel);
        dictionary.Add(Hunger.BASE_KEY + Hunger.RATE, this.baseHungerRate);
        dictionary.Add(Hunger.BASE_KEY + Hunger.FACTOR, this.hungerFactor);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        // Calories, level and rate are required keys. hungerFactor is optional and keeps its
        // current value when missing.
        this.calories = (int)dictionary[Hunger.BASE_KEY + Hunger.CURRENT_CALORIES];
        this.satiationLevel = (int)dictionary[Hunger.BASE_KEY + Hunger.SATIATION];
        // Marks the loaded level as already announced.
        this.previousSatiationLevel = this.satiationLevel;
        this.baseHungerRate = (int)dictionary[Hunger.BASE_KEY + Hunger.RATE];
        object hungerFactor;
        if (dictionary.TryGetValue(Hunger.BASE_KEY + Hunger.FACTOR, out hungerFactor))
        {
            this.hungerFactor = (float)hungerFactor;
        }
    }

}
