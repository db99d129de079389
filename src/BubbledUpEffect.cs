using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bubble that takes the absorbtion share of each hit, rounded up, until its hp run out. It has
/// no duration: it ends when it is used up or burst.
/// </summary>
public class BubbledUpEffect : StatusEffect {
    int hp;
    float absorbtion;

    public void Init(int hp, float absorbtion) {
        base.Init(null, 0);
        this.hp = hp;
        this.absorbtion = absorbtion;
    }

    /// <summary>
    /// Lowering the damage on the attack info lowers the damage the actor takes.
    /// </summary>
    public void OnBeforeTakeDamage(Dictionary<string, object> dict) {
        Attack.Info attackInfo = (Attack.Info) dict["attackInfo"];
        int absorbed = Mathf.Min(hp, Mathf.CeilToInt(attackInfo.damage * absorbtion));
        attackInfo.damage -= absorbed;
        hp -= absorbed;
        if (hp <= 0) {
            CancelledListener();
        }
    }

    public void BurstBubble() {
        CancelledListener();
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("hp", hp);
        dictionary.Add("absorbtion", absorbtion);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        hp = (int) dictionary["hp"];
        absorbtion = (float) dictionary["absorbtion"];
    }
}
