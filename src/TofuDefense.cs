/*
 * Raises the actor's bonusArmour by a fixed amount for the effect's duration and lowers it again
 * on removal, saving the amount for load.
 */
using System.Collections.Generic;
using UnityEngine;

public class TofuDefense : StatusEffect
{
	private int bonusDefense;
	
	public void Init(int bonusDefense, int duration)
	{
		Init (null, duration);
		this.bonusDefense = bonusDefense;
	}
	
	public override void Apply(bool restored)
	{
		base.Apply(restored);
		// Change happens only when restored is false, in both Apply and UnApply, so the pair
		// cancels out: bonus 3 adds 3, later subtracts 3.
		if(!restored)
			actor.stats.bonusArmour += bonusDefense;
	}
	
	public override void UnApply(bool restored)
	{
		base.UnApply(restored);
		if(!restored)
			actor.stats.bonusArmour -= bonusDefense;
	}
	
	public override Dictionary<string, object> GetLog()
	{
		Dictionary<string, object> log = base.GetLog();
		log.Add("case_possActor", 2);
		return log;
	}
	
	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		base.SaveToDictionary(dictionary);
		dictionary.Add("bonusDefense", bonusDefense);
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		base.LoadFromDictionary(dictionary);
		bonusDefense = (int) dictionary["bonusDefense"];
	}
}
