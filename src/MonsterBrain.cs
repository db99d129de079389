/*
 * Drives a non-player actor through a finite state machine. Each GetAction call refreshes the
 * field of view, returns any queued action, passes pending path and position changes to the
 * current state handler, then lets the handler run its turn and choose an action. When the handler
 * reports a transition, a fresh handler for the new FSM state is built from the lookup table,
 * repeating until one settles. Subclasses override the fight, search, wander and ambush hooks to
 * offer special abilities. The FSM state code, team and master index are saved to and restored
 * from a shared dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterBrain : MonoBehaviour, IBrain, IPersistent
{
    /// <summary>
    /// Prefix for the persisted keys, which become "brain_state_code", "brain_team" and
    /// "brain_master".
    /// </summary>
    protected static string BRAIN_KEY = "brain";
    static string STATE_CODE_KEY = "_state_code";
    static string TEAM_CODE = "_team";
    static string MASTER_KEY = "_master";

    /// <summary>
    /// Copy of the FSM state after the latest GetAction, shown in the inspector.
    /// </summary>
    public string stateCode;
    [HideInInspector]
    public ActionPool actionPool;
    public int masterIndex;

    protected Actor actor;
    protected ActiveEffects activeEffects;
    protected ActiveEffects targetActiveEffects;
    FSM fsm;
    Dictionary<string, System.Func<IStateHandler>> stateLookup;
    IStateHandler state;
    Visibility visibility;
    /// <summary>
    /// Vector3.zero marks "no pending request", so a regeneration requested at the origin is never
    /// passed on.
    /// </summary>
    Vector3 regeneratePosition;

    bool updatePosition;
    protected int team;
    IAction nextAction;

    protected virtual void Awake()
    {
        actionPool = GetComponent<ActionPool>();
        actor = GetComponent<Actor>();
        visibility = GetComponent<Visibility>();
        activeEffects = GetComponent<ActiveEffects>();

        // Starts dormant. No transition leads into "ambushing" or "following"; those handlers come
        // into use through SetFsmState, SetFsm or a loaded state code.
        fsm = new FSM("dormant", new Dictionary<FSM.StateTransition, string>
        {
            { new FSM.StateTransition("dormant", "wokeUp"), "wandering"},
            { new FSM.StateTransition("wandering", "fellAsleep"), "dormant"},
            { new FSM.StateTransition("wandering", "targetFound"), "attacking"},
            { new FSM.StateTransition("attacking", "targetLost"), "searching"},
            { new FSM.StateTransition("searching", "targetFound"), "attacking"},
            { new FSM.StateTransition("searching", "targetForgotten"), "wandering"},
            { new FSM.StateTransition("ambushing", "targetFound"), "attacking"},
        });
        // Each entry builds a new handler object, so every transition starts from a fresh handler.
        stateLookup = new Dictionary<string, System.Func<IStateHandler>>()
        {
            {"dormant", () => { return new Dormant(); } },
            {"wandering", () => { return new Wandering(); } },
            {"attacking", () => { return new Attacking(); } },
            {"searching", () => { return new Searching(); } },
            {"ambushing", () => { return new Ambush(); } },
            {"following", () => { return new Following(); } },
        };

        state = stateLookup[fsm.currentState]();

        regeneratePosition = Vector3.zero;
        updatePosition = false;

        team = (int)Team.WHITE;
        masterIndex = -1;
    }

    public void SetFsm(FSM fsm)
    {
        this.fsm = fsm;
    }

    public bool NeedsInput()
    {
        return false;
    }

    public bool IsPlayer()
    {
        return false;
    }

    public virtual int GetTeam()
    {
        return team;
    }

    public virtual void SetTeam(int newTeam)
    {
        team = newTeam;
    }

    /// <summary>
    /// Only flags the change; the state handler hears of it on the next GetAction or save.
    /// </summary>
    public void OnPositionChanged(Vector3 previousPosition)
    {
        updatePosition = true;
    }

    public void RegeneratePaths(Vector3 pos)
    {
        regeneratePosition = pos;
    }

    public string GetName()
    {
        return YokaiIndex.yokai[actor.yokaiIndex].yokaiName;
    }

    public virtual IAction GetAction()
    {
        actor.fov.Calculate(actor.game.level.mapLayer);
        // A queued action returns at once, leaving pending path and position updates for the
        // following call.
        if (nextAction != null)
        {
            IAction action = nextAction;
            nextAction = null;
            return action;
        }

        if (regeneratePosition != Vector3.zero)
        {
            state.OnRegeneratePaths(actor, regeneratePosition);
            regeneratePosition = Vector3.zero;
        }

        if (updatePosition)
        {
            updatePosition = false;
            state.OnPositionChanged(actor);
        }

        // True from ProcessTurn means the FSM moved. The new handler is initialised with the old
        // one, and the loop repeats until a handler stays put, so several transitions can happen
        // in one turn.
        if (state.ProcessTurn(actor, fsm))
        {
            IStateHandler newState = stateLookup[fsm.currentState]();
            newState.Init(actor, state);
            state = newState;
            while (state.ProcessTurn(actor, fsm))
            {
                newState = stateLookup[fsm.currentState]();
                newState.Init(actor, state);
                state = newState;
            }

            // The state change is broadcast only when the monster is visible and inside the field
            // of view.
            if (visibility.visible && visibility.inFov)
            {
                SendMessage("OnNewState", fsm);
            }
        }

        stateCode = fsm.currentState;

        return state.GetAction(actionPool);
    }

    public void SetNextAction(IAction action)
    {
        nextAction = action;
    }

    public virtual IAction GetInFightAction(Actor target)
    {
        return null;
    }

    public virtual IAction GetInSearchAction()
    {
        return null;
    }

    public virtual IAction GetWanderingAction()
    {
        return null;
    }

    public virtual IAction GetBeginAmbushAction()
    {
        return null;
    }

    public virtual void OnDied(Actor killer, Attack.DamageSource damageSource)
    {

    }

    public void OnKilled(IAction action, Actor victim)
    {
        // Kills made by a summoned monster are also reported to its creator's brain, with no
        // action passed along.
        if (actor.status.isSummoned)
        {
            Actor creator = GetComponentInChildren<Summoned>().creator;
            if (creator != null && creator.brain != null)
            {
                creator.brain.OnKilled(null, victim);
            }
        }
    }

    public void SetFsmState(IStateHandler state, string stateCode)
    {
        // Pending updates are cleared so the injected handler does not receive events meant for
        // the one it replaces.
        this.state = state;
        fsm.SetCurrentState(stateCode);
        updatePosition = false;
        regeneratePosition = Vector3.zero;
    }

    public void OnNextRank(string rank)
    {
        GetComponent<Death>().dropExp = true;
        actor.characterProgression.SelectAbilities(true);
    }

    public void SetActor(Actor actor)
    {
        // Rebinds the brain to another actor's components; the FSM and current handler are kept.
        this.actor = actor;
        actionPool = actor.GetComponent<ActionPool>();
        activeEffects = actor.GetComponent<ActiveEffects>();
        visibility = actor.GetComponent<Visibility>();
    }

    public virtual void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        // A pending position change is flushed first so the handler saves up-to-date data.
        if (updatePosition)
        {
            updatePosition = false;
            state.OnPositionChanged(actor);
        }

        ((IPersistent)state).SaveToDictionary(dictionary);

        // Only codes known to stateLookup are written, so LoadFromDictionary can build a handler
        // for any code this method saved. Dictionary.Add throws on existing keys, so a dictionary
        // can take only one save of this brain.
        if (fsm.currentState != null && stateLookup.ContainsKey(fsm.currentState))
        {
            dictionary.Add(BRAIN_KEY + STATE_CODE_KEY, fsm.currentState);
        }

        dictionary.Add(BRAIN_KEY + TEAM_CODE, team);
        dictionary.Add(BRAIN_KEY + MASTER_KEY, masterIndex);
    }

    public virtual void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        object o;
        if (dictionary.TryGetValue(BRAIN_KEY + MASTER_KEY, out o))
        {
            // The stored values must be a boxed int and a string, as SaveToDictionary writes them;
            // other types make these casts throw.
            masterIndex = (int)o;
        }
        if (dictionary.TryGetValue(BRAIN_KEY + STATE_CODE_KEY, out o))
        {
            string code = (string)o;
            fsm.SetCurrentState(code);
            // The handler is rebuilt from scratch and then fills itself from the same dictionary.
            state = stateLookup[code]();
            ((IPersistent)state).LoadFromDictionary(dictionary);
        }
        if (dictionary.TryGetValue(BRAIN_KEY + TEAM_CODE, out o))
        {
            team = (int)o;
        }
    }
}
