/*
 * Raises the actor's evasion while it stands in a smoke cloud and ends once the smoke is gone. The
 * cloud is recognised by its effect index, looked up once in Init; each turn the effects on the
 * actor's tile are scanned for it, and a "smoke cleared" message for the actor's position ends it
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class EnvelopedInSmoke : StatusEffect
{
    public GameObject smokeCloud;

    int bonusEvasion;
    int smokeCloudIndex;

    public void Init(int bonusEvasion)
    {
        base.Init(null, 0);
        this.bonusEvasion = bonusEvasion;
        smokeCloudIndex = EffectIndex.GetIndex(smokeCloud);
    }
    
    public override void ProcessTurn()
    {
        // The smoke counts as gone until a matching effect is found on the tile; a tile with no
        // effects entry (null) also ends the effect.
        var cancel = true;
        var at = actor.game.level.EffectsAt(actor.transform.position);

        if (at != null)
        {
            foreach (var effect in at.GetEffects())
            {
                if (effect.index == smokeCloudIndex)
                {
                    cancel = false;
                    break;
                }
            }
        }

        if (cancel)
        {
            CancelledListener();
        }
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);

        // The bonus is added only on a fresh application and taken away under the same test in
        // UnApply.
        if (!restored)
        {
            actor.stats.bonusEvasion += bonusEvasion;
        }
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        if (!restored)
        {
            actor.stats.bonusEvasion -= bonusEvasion;
        }
    }

    public override Dictionary<string, object> GetLog()
    {
        var dictionary = base.GetLog();
        dictionary.Add("case_subject", (int) Actor.CaseType.Self);

        return dictionary;
    }

    public override Dictionary<string, object> GetFinishedLog()
    {
        var dictionary = base.GetFinishedLog();
        dictionary.Add("case_subject", (int) Actor.CaseType.Self);

        return dictionary;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("bonusEvasion", bonusEvasion);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        bonusEvasion = (int) dictionary["bonusEvasion"];
    }

    /// <summary>
    /// Subscribed for as long as the component is enabled, apart from Apply and UnApply.
    /// </summary>
    void OnEnable()
    {
        EventManager.StartListeningOneArg("smoke cleared", SmokeClearedListener);

    }

    void OnDisable()
    {
        EventManager.StopListeningOneArg("smoke cleared", SmokeClearedListener);
    }

    private void SmokeClearedListener(object positionObject)
    {
        var position = (Vector3) positionObject;

        // Unity's Vector3 == compares within a small tolerance, so only smoke cleared at the
        // actor's own position cancels the effect.
        if (position == actor.transform.position)
        {
            CancelledListener();
        }
    }
}
