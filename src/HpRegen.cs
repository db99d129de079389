/*
 * Each turn, adds basicRate plus strength times statRelatedRate to a fractional accumulator and
 * turns whole points into HP changes. Hunger sets hungerBlocked and shifts basicRate; godsBlocked
 * also stops gains. Save and Load persist the base rate and the accumulator.
 */
using UnityEngine;
using System.Collections.Generic;

public class HpRegen : MonoBehaviour, IPersistent, TurnExecutor.ITurnListener
{
    public const string KEY_PREFIX = "hp_";

    public const string BASE_RATE_KEY = "base_rate";
    public const string ACC_KEY = "accumulated";

    public float basicRate = 0.01f;
    public float statRelatedRate = 0.01f;
    public float accumulated;
    public bool hungerBlocked;
    public bool godsBlocked;

    private Attributes stats;

    void Awake()
    {
        this.stats = this.GetComponent<Attributes>();
        this.accumulated = 0;
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        dictionary.Add(HpRegen.KEY_PREFIX + HpRegen.BASE_RATE_KEY, this.basicRate);
        dictionary.Add(HpRegen.KEY_PREFIX + HpRegen.ACC_KEY, this.accumulated);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        // Both values are read when the base-rate key exists, so the accumulator key is expected
        // to be saved with it.
        if (dictionary.ContainsKey(HpRegen.KEY_PREFIX + HpRegen.BASE_RATE_KEY))
        {
            this.basicRate = (float)dictionary[HpRegen.KEY_PREFIX + HpRegen.BASE_RATE_KEY];
            this.accumulated = (float)dictionary[HpRegen.KEY_PREFIX + HpRegen.ACC_KEY];
        }
    }

    public int Priority
    {
        get
        {
            return 1000;
        }
    }

    public void TurnAction()
    {
        // Example: basicRate 0.01, strength 10, statRelatedRate 0.01 gives 0.11 per turn. After 10
        // turns accumulated is about 1.1, which is greater than 1, so 1 HP is restored and about
        // 0.1 remains. The check is strict, so exactly 1.0 waits another turn.
        float totalAdded = this.basicRate + this.stats.strength * this.statRelatedRate;
        if (this.hungerBlocked || this.godsBlocked)
        {
            totalAdded = 0;
        }
        if (totalAdded > 0)
        {
            if (this.stats.hp.currentValue < this.stats.hp.maximumValue)
            {
                this.accumulated += totalAdded;
                if (this.accumulated > 1)
                {
                    int recover = (int)Mathf.Floor(this.accumulated);
                    this.accumulated -= recover;
                    this.stats.hp.Change(recover);
                }
            }
            else
            {
                // At full HP the accumulator is reset, so no fraction is banked for later.
                this.accumulated = 0;
            }
        }
        else
        {
            // A zero total (including when blocked) leaves the accumulator as it is. A negative
            // total drains it, and Ceil rounds toward zero. For example, -1.3 gives -1 HP and
            // leaves -0.3.
            this.accumulated += totalAdded;
            if (this.accumulated < -1)
            {
                int hpDeduction = (int)Mathf.Ceil(this.accumulated);
                this.accumulated -= hpDeduction;
                this.stats.hp.Change(hpDeduction);
            }
        }
    }
}
