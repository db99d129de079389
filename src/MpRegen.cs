/*
 * Each turn, adds basicRate plus intelligence times statRelatedRate to a fractional accumulator
 * and turns whole points into SP changes. Hunger sets blocked and shifts basicRate. Save and Load
 * persist the base rate and the accumulator.
 */
using UnityEngine;
using System.Collections.Generic;

public class MpRegen : MonoBehaviour, IPersistent, TurnExecutor.ITurnListener
{
    public const string KEY_PREFIX = "mp_";

    public const string BASE_RATE_KEY = "base_rate";
    public const string ACC_KEY = "accumulated";

    public float basicRate = 0.01f;
    public float statRelatedRate = 0.01f;
    public float accumulated;
    public bool blocked;

    private Attributes stats;

    void Awake()
    {
        this.stats = this.GetComponent<Attributes>();
        this.accumulated = 0;
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        dictionary.Add(MpRegen.KEY_PREFIX + MpRegen.BASE_RATE_KEY, this.basicRate);
        dictionary.Add(MpRegen.KEY_PREFIX + MpRegen.ACC_KEY, this.accumulated);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        // Both values are read when the base-rate key exists, so the accumulator key is expected
        // to be saved with it.
        if (dictionary.ContainsKey(MpRegen.KEY_PREFIX + MpRegen.BASE_RATE_KEY))
        {
            this.basicRate = (float)dictionary[MpRegen.KEY_PREFIX + MpRegen.BASE_RATE_KEY];
            this.accumulated = (float)dictionary[MpRegen.KEY_PREFIX + MpRegen.ACC_KEY];
        }
    }

    public int Priority
    {
        get
        {
            return 1001;
        }
    }

    public void TurnAction()
    {
        // Example: basicRate 0.01, intelligence 4, statRelatedRate 0.01 gives 0.05 per turn. After
        // 21 turns accumulated is about 1.05, so 1 SP is restored and about 0.05 remains. Exactly
        // 1.0 waits another turn.
        float totalAdded = this.basicRate + this.stats.intelligence * this.statRelatedRate;
        if (this.blocked)
        {
            totalAdded = 0;
        }
        if (totalAdded > 0)
        {
            if (this.stats.sp.currentValue < this.stats.sp.maximumValue)
            {
                this.accumulated += totalAdded;
                if (this.accumulated > 1)
                {
                    int recover = (int)Mathf.Floor(this.accumulated);
                    this.accumulated -= recover;
                    this.stats.sp.Change(recover);
                }
            }
            else
            {
                // At full SP the accumulator is reset, so no fraction is banked.
                this.accumulated = 0;
            }
        }
        else
        {
            // A zero total (including when blocked) leaves the accumulator unchanged. A negative
            // total drains SP, with Ceil rounding toward zero: -1.3 gives -1 and leaves -0.3.
            this.accumulated += totalAdded;
            if (this.accumulated < -1)
            {
                int spDeduction = (int)Mathf.Ceil(this.accumulated);
                this.accumulated -= spDeduction;
                this.stats.sp.Change(spDeduction);
            }
        }
    }
}
