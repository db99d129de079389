/*
 * Ties a summoned actor to its summoner. While applied it flags the actor as summoned, removes its
 * HP and MP regen components and listens for "died" events. When the dying actor's index equals
 * summonerIndex, the effect cancels itself. Unapplying stops listening and, if the actor is still
 * alive, marks it dead, removes it from the level and destroys it. The summoner's team picks the
 * sprite: any team other than 0 gets enemySummonedSprite. Both values survive save and load.
 */
using System.Collections.Generic;
using UnityEngine;

public class Summoned : StatusEffect
{
	public int summonerIndex;
    public Sprite enemySummonedSprite;
    public int summonerTeam;
	
	public void Init(Actor creator, int summonerIndex, int duration)
	{
		Init(creator, duration);
		this.summonerIndex = summonerIndex;
        summonerTeam = creator.Team;
        if (summonerTeam != 0) {
            GetComponent<SpriteRenderer>().sprite = enemySummonedSprite;
        }
    }
	
	public override void Apply(bool restored)
	{
		base.Apply(restored);
		actor.status.isSummoned = true;
		Destroy(actor.GetComponent<HpRegen>());
		Destroy(actor.GetComponent<MpRegen>());
		actor.turnExecutor.ScanComponents();
		actor.visibility.UpdateMinimapSymbolColor();
		
		EventManager.StartListeningOneArg("died", SummonerDeathListener);
	}
	
	void SummonerDeathListener(object actorIndex)
	{
		// The event payload arrives boxed as object; the cast throws if it is not an int.
		if(summonerIndex == (int)actorIndex)
			CancelledListener();
	}
	
	public override void UnApply(bool restored)
	{
		base.UnApply(restored);
		EventManager.StopListeningOneArg("died", SummonerDeathListener);
		
		// The summon only goes away immediately if nothing else killed this object
		if(!actor.status.isDead)
		{
			actor.status.isDead = true;
			actor.game.level.RemoveActor(actor);
			Destroy(actor.gameObject);
		}
	}
	
	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		base.SaveToDictionary(dictionary);
		dictionary.Add("summonerIndex", summonerIndex);
        dictionary.Add("summonerTeam", summonerTeam);
    }
	
	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		base.LoadFromDictionary(dictionary);
		summonerIndex = (int) dictionary["summonerIndex"];
        // Saves without this key leave summonerTeam and the sprite unchanged.
        if (dictionary.ContainsKey("summonerTeam")) {
            summonerTeam = (int)dictionary["summonerTeam"];
            if(summonerTeam != 0) {
                GetComponent<SpriteRenderer>().sprite = enemySummonedSprite;
            }
        }
    }
}
