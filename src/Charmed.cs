/*
 * Turns the target actor to its charmer's team and makes it follow the charmer, then puts its old
 * team back when the effect ends. Init records the charmer's team, Apply swaps the team, the
 * brain's state machine and the master index and subscribes to event-bus messages, and UnApply
 * undoes each of these. The charmed actor keeps watching its charmer: the charmer's death ends the
 * charm, and a team change of the charmer is copied to the charmed actor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class Charmed : StatusEffect
{
    /// <summary>
    /// Used while the charmer is not on the player team; the player sprite is swapped in if the
    /// charmer moves to the player team.
    /// </summary>
    public Sprite enemyCharmedSprite;
    public Sprite playerCharmedSprite;

    private int newTeam;
    private int oldTeam;


    public override void Init(Actor creator, int duration)
    {
        base.Init(creator, duration);

        // The team the charmed actor joins in Apply; it is overwritten if the charmer later
        // changes allegiance.
        newTeam = creator.Team;

        if (creator.Team != (int) Teams.Type.Player)
        {
            GetComponent<SpriteRenderer>().sprite = enemyCharmedSprite;
        }
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);

        // Only a fresh application records the team to return to; a restored one keeps the value
        // LoadFromDictionary set.
        if (!restored)
        {
            oldTeam = actor.Team;
        }

        actor.brain.SetTeam(newTeam);
        actor.visibility.UpdateMinimapSymbolColor();
        // Broadcast so listeners hear of the new team, including actors charmed by this actor,
        // whose handler matches their charmer's index.
        EventManager.TriggerEvent("changed allegiance", new Dictionary<string, object>()
        {
            { "actorIndex", actor.actorIndex },
            { "newTeam", newTeam }
        });

        // Charmed behaviour: follow the charmer, attack a found target, search when it is lost,
        // and go back to following once it is forgotten or after waking from dormancy.
        var fsm = new FSM("following", new Dictionary<FSM.StateTransition, string>()
        {
            {  new FSM.StateTransition("following", "targetFound"), "attacking" },                  
            {  new FSM.StateTransition("attacking", "targetLost"), "searching" },
            {  new FSM.StateTransition("searching", "targetFound"), "attacking" },
            {  new FSM.StateTransition("searching", "targetForgotten"), "following" },
            { new FSM.StateTransition("dormant", "wokeUp"), "following" },
        });
        actor.brain.SetFsm(fsm);
        
        // Without a charmer there is nobody to follow, so the charm is cancelled at once; the team
        // change above has already happened by then.
        if (creator == null)
        {
            CancelledListener();
            return;
        }

        ((MonsterBrain) actor.brain).masterIndex = creator.actorIndex;
        var following = new Following();
        following.Init(creator);
        actor.brain.SetFsmState(following, "following");

        // Subscribed only once a charmer exists; UnApply removes both handlers.
        EventManager.StartListeningOneArg("died", CharmerDeathListener);
        EventManager.StartListening("changed allegiance", ChangedAllegianceListener);
    }

    /// <summary>
    /// Ends the charm when the death message carries the charmer's actor index.
    /// </summary>
    private void CharmerDeathListener(object actorIndex)
    {
        if (creator.actorIndex == (int) actorIndex)
        {
            CancelledListener();
        }
    }

    private void ChangedAllegianceListener(Dictionary<string, object> dict)
    {
        // Only messages about this actor's charmer matter; the charmed actor then joins the
        // charmer's new team and its sprite is picked from that team.
        if (creator.actorIndex == (int) dict["actorIndex"])
        {
            newTeam = (int) dict["newTeam"];
            actor.brain.SetTeam(newTeam);
            actor.visibility.UpdateMinimapSymbolColor();

            if (newTeam == (int) Teams.Type.Player)
            {
                GetComponent<SpriteRenderer>().sprite = playerCharmedSprite;
            }
            else
            {
                GetComponent<SpriteRenderer>().sprite = enemyCharmedSprite;
            }
            
            actor.GetComponent<ActiveEffects>().UpdateEffects();
        }
    }    
        
    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        EventManager.StopListeningOneArg("died", CharmerDeathListener);
        EventManager.StopListening("changed allegiance", ChangedAllegianceListener);
        actor.brain.SetTeam(oldTeam);
        actor.visibility.UpdateMinimapSymbolColor();
        EventManager.TriggerEvent("changed allegiance", new Dictionary<string, object>()
        {
            { "actorIndex", actor.actorIndex },
            { "newTeam", oldTeam }
        });
        ((MonsterBrain) actor.brain).masterIndex = -1;
        // With no master left, the actor gets the regular state machine and starts out wandering.
        actor.brain.SetFsm(FSM.RegularFsm());
        actor.brain.SetFsmState(new Wandering(), "wandering");
    }

    public override Dictionary<string, object> GetFinishedLog()
    {
        var dictionary = base.GetFinishedLog();
        dictionary.Add("case_subject", (int) Actor.CaseType.Damned);

        return dictionary;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        // Both teams are saved so a restored charm can still return the actor to its old team.
        dictionary.Add("oldTeam", oldTeam);
        dictionary.Add("newTeam", newTeam);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        oldTeam = (int) dictionary["oldTeam"];
        newTeam = (int) dictionary["newTeam"];

        // The sprite is picked again from the loaded team, as Init picked it from the charmer's
        // team.
        if (newTeam != (int) Teams.Type.Player)
        {
            GetComponent<SpriteRenderer>().sprite = enemyCharmedSprite;
        }
    }
}
